/*
 * Edits the options of the device's current preset, working on that preset's raw data bank. The
 * constructor disables every control and requests the bank. When the bank arrives,
 * LoadOptionsFromRaw fills the controls from fixed byte offsets and enables them. From then on,
 * each control change is sent to the device at once and also written into rawBankData. Save writes
 * the whole bank and the name to the device. Close resets the preview options unless a save or an
 * import cleared IsDiscardClose. Export and import store the bank as a four-line text file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace DradeTia
{
    /// <summary>
    /// Interaction logic for OptionsDialogPreset.xaml
    /// </summary>
    public partial class OptionsDialogPreset : DialogPage
    {
        /// <summary>
        /// True only while the name box differs from the stored preset name; option controls are
        /// not tracked because they reach the device immediately.
        /// </summary>
        bool optionChanged = false;
        /// <summary>
        /// Stays true until Save or a successful import clears it; Close reads it to decide whether
        /// to reset the preset's preview options.
        /// </summary>
        bool IsDiscardClose = true;

        D400 CurrentDevice;
        /// <summary>
        /// Null until a BankRead for the current preset arrives without error; the fader buttons,
        /// import and export all do nothing while it is null.
        /// </summary>
        byte[] rawBankData;

        /// <summary>
        /// Amount subtracted from 16383 to get the shown maximum fader position, kept between 0 and
        /// 250 by the plus and minus buttons.
        /// </summary>
        int currentMaxFaderPosDecreaseVal;

        //----------
        //Public Functions
        //----------
        public OptionsDialogPreset(D400 CurrentDevice)
        {
            InitializeComponent();
            this.CurrentDevice = CurrentDevice;

            // The box is cleared before the handler is attached, so only the assignment of the
            // real name below runs validation and the save-button check.
            TxBName.Text = "";
            GridErrorChars.Visibility = Visibility.Hidden;

            //Disable knobs on load
            EnableConfigKnobs(false);

            //Subscribe
            TxBName.TextChanged += TxBName_TextChanged;

            //Init vars
            TxBName.Text = CurrentDevice.CurrentPreset.Name;

            //Get preset
            CurrentDevice.BankRead += CurrentDevice_BankRead;
            // The handler is attached before the request, so a reply raised during this call is
            // still handled.
            CurrentDevice.ReadBank((DataBankID)CurrentDevice.CurrentPreset.ID);

            // Until the bank is loaded the decrease value is 0, so the box shows 16383.
            UpdateMaxFaderPosDisplay();
        }

        //----------
        //Event Handler
        //----------
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            Save();
            // Cleared after Save so that the Close which follows keeps the written options instead
            // of resetting the preview.
            IsDiscardClose = false;
            CloseMe();
        }

        private void BtnDiscard_Click(object sender, RoutedEventArgs e)
        {
            // IsDiscardClose is still true here, so Close resets the preview options.
            CloseMe();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        /// <summary>
        /// Unsubscribing keeps a late bank reply or text change from touching a closed dialog; it
        /// always allows the close.
        /// </summary>
        public override bool Close(bool forced)
        {
            //Disable knobs on close
            EnableConfigKnobs(false);

            //Unsubscribe
            CurrentDevice.BankRead -= CurrentDevice_BankRead;
            TxBName.TextChanged -= TxBName_TextChanged;

            if (IsDiscardClose)
            {
                CurrentDevice.ResetPreviewOptions((byte)CurrentDevice.CurrentPreset.ID);
            }

            return true;
        }

        //----------
        //Private Functions
        //----------
        private void Save(bool saveFromImport = false)
        {
            // The button is disabled first, so it stays off even when an invalid name ends the
            // save early below.
            BtnSave.IsEnabled = false;
            //Save module options
            if (rawBankData != null)
            {
                // Writes the whole bank, including every option change that the Update methods
                // mirrored into it.
                CurrentDevice.WriteRawDataToDevice((DataBankID)CurrentDevice.CurrentPreset.ID, rawBankData);
            }

            //Save preset information
            if (TxBName.Text != CurrentDevice.CurrentPreset.Name)
            {
                //Save new name
                if (!CurrentDevice.CurrentPreset.SetName(TxBName.Text))
                {
                    // During import, an invalid name is replaced by an empty one instead of
                    // stopping, so the imported bank still gets its name saved.
                    if (saveFromImport)
                    {
                        CurrentDevice.CurrentPreset.SetName("");
                    }
                    else
                    {
                        //Name invalid
                        GridErrorChars.Visibility = Visibility.Visible;
                        // The bank has already been written at this point; only the name and the
                        // preset-name save are skipped.
                        return;
                    }
                }

                //Save to device
                CurrentDevice.SavePresetNamesToDevice();
            }

            //Update
            optionChanged = false;
        }

        private void CheckIfOptionChanged()
        {
            optionChanged = TxBName.Text != CurrentDevice.CurrentPreset.Name;
            //Update save buttons
            BtnSave.IsEnabled = optionChanged;
        }

        //----------
        //Event Handler
        //----------
        private void TxBName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A blank name counts as valid; anything longer than 60 UTF-16 bytes does not, so 31
            // characters (62 bytes) is rejected.
            bool valid = PresetElement.IsValidName((sender as TextBox).Text);

            GridErrorChars.Visibility = valid ? Visibility.Collapsed : Visibility.Visible;

            //Update if options changed
            CheckIfOptionChanged();
        }
        
        //-----
        //Banks
        //-----
        private void CurrentDevice_BankRead(DataBankID dataBank, byte[] rawData, bool error)
        {
            // Replies for other banks, and failed reads, are ignored and leave rawBankData as it
            // was.
            if ((int)dataBank != CurrentDevice.CurrentPreset.ID || error) { return; }

            // The array reference is kept, so later edits, export and Save all work on this same
            // buffer.
            rawBankData = rawData;

            LoadOptionsFromRaw(rawData);
        }

        //-----------------
        //Options Dialog
        //-----------------

        private void EnableConfigKnobs(bool enable)
        {
            RadBtnEncoderModeAccel.IsEnabled = enable;
            RadBtnEncoderModeFast.IsEnabled = enable;
            RadBtnEncoderModeNormal.IsEnabled = enable;
            RadBtnAss1to8ModeKnobs.IsEnabled = enable;
            RadBtnAss1to8ModeNormal.IsEnabled = enable;
            Chk1to8UpDownChanSwitch.IsEnabled = enable;
            ChkVolumeAsFader.IsEnabled = enable;
            ChkIgnoreNewFaderPosses.IsEnabled = enable;

            BtnImport.IsEnabled = enable;
            BtnExport.IsEnabled = enable;
            BtnSave.IsEnabled = enable;
            BtnDiscard.IsEnabled = enable;
        }

        /// <summary>
        /// The controls are disabled while their IsChecked values are set. Every handler returns
        /// early when its sender is disabled, so loading sends no commands to the device. This
        /// method needs at least 27 bytes of raw data.
        /// </summary>
        private void LoadOptionsFromRaw(byte[] rawData)
        {
            //Disable knobs
            EnableConfigKnobs(false);

            // Byte 16 holds the encoder mode: 1 is Normal, 2 is Fast, and any other value shows
            // Accel, which the Accel button writes as 0.
            switch (rawData[16])
            {
                case 1:
                    RadBtnEncoderModeNormal.IsChecked = true;
                    break;
                case 2:
                    RadBtnEncoderModeFast.IsChecked = true;
                    break;
                default:
                    RadBtnEncoderModeAccel.IsChecked = true;
                    break;
            }

            // Byte 18: 0 selects Knobs mode; any other value selects Normal.
            switch (rawData[18])
            {
                case 0:
                    RadBtnAss1to8ModeKnobs.IsChecked = true;
                    break;
                default:
                    RadBtnAss1to8ModeNormal.IsChecked = true;
                    break;
            }

            // Byte 20: 0 leaves the box unchecked; any other value checks it.
            switch (rawData[20])
            {
                case 0:
                    Chk1to8UpDownChanSwitch.IsChecked = false;
                    break;
                default:
                    Chk1to8UpDownChanSwitch.IsChecked = true;
                    break;
            }

            // Byte 14 is inverted: 1 unchecks the box and any other value checks it, matching the
            // handlers, which send 0 when checked.
            switch (rawData[14])
            {
                case 1:
                    ChkVolumeAsFader.IsChecked = false;
                    break;
                default:
                    ChkVolumeAsFader.IsChecked = true;
                    break;
            }

            // Byte 24: only the value 1 checks the box.
            switch (rawData[24])
            {
                case 1:
                    ChkIgnoreNewFaderPosses.IsChecked = true;
                    break;
                default:
                    ChkIgnoreNewFaderPosses.IsChecked = false;
                    break;
            }

            // Byte 26 is the decrease value; for example 10 shows 16383 - 10 = 16373.
            currentMaxFaderPosDecreaseVal = rawData[26];
            UpdateMaxFaderPosDisplay();

            //Enable knobs
            EnableConfigKnobs(true);
        }

        /// <summary>
        /// Each Update method sends a three-byte command and stores the same value at its bank
        /// offset, so a later Save or Export carries the change.
        /// </summary>
        private void UpdateEncoderVolModeSetting(byte newVal)
        {
            CurrentDevice.SendCommand(new byte[] { 0x26 , 0xC1, newVal });
            rawBankData[14] = newVal;
        }

        /// <summary>
        /// Checked sends 0 and unchecked sends 1, which is the inverted encoding that
        /// LoadOptionsFromRaw reads from byte 14.
        /// </summary>
        private void ChkVolumeAsFader_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            UpdateEncoderVolModeSetting(0);
        }

        private void ChkVolumeAsFader_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            UpdateEncoderVolModeSetting(1);
        }

        private void RadBtnEncoderModeFast_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            UpdateEncoderAccelerationModeSetting(2);
        }

        private void RadBtnEncoderModeNormal_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            UpdateEncoderAccelerationModeSetting(1);
        }

        private void RadBtnEncoderModeAccel_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            UpdateEncoderAccelerationModeSetting(0);
        }

        private void UpdateEncoderAccelerationModeSetting(byte newVal)
        {
            CurrentDevice.SendCommand(new byte[] { 0x26, 0xC2, newVal });
            rawBankData[16] = newVal;
        }

        private void Update1to8ModeSetting(byte newVal)
        {
            CurrentDevice.SendCommand(new byte[] { 0x26, 0xC3, newVal });
            rawBankData[18] = newVal;
        }

        private void Update1to8UpDownChanSwitchModeSetting(byte newVal)
        {
            CurrentDevice.SendCommand(new byte[] { 0x26, 0xC4, newVal });
            rawBankData[20] = newVal;
        }

        /// <summary>
        /// A single command carries both fader settings, the ignore flag and the decrease value,
        /// which are stored at bytes 24 and 26.
        /// </summary>
        private void UpdateFaderOptions()
        {
            CurrentDevice.SendCommand(new byte[] { 0x26, 0xC5,
                (ChkIgnoreNewFaderPosses.IsChecked.Value ? (byte)0x01 : (byte)0x00), (byte)currentMaxFaderPosDecreaseVal });
            rawBankData[24] = (byte)(ChkIgnoreNewFaderPosses.IsChecked.Value ? 0x01 : 0x00);
            rawBankData[26] = (byte)currentMaxFaderPosDecreaseVal;
        }

        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            // The preset name is offered as the file name and is also written into the file's
            // third line.
            SaveToFile(rawBankData, CurrentDevice.CurrentPreset.Name);
        }

        private void BtnImport_Click(object sender, RoutedEventArgs e)
        {
            //Import from file and save to device
            if (ImportAndSaveToDevice())
            {
                //Re-Init device (load preset, display update, presetnames)
                IsDiscardClose = false;
                // After an import the preset is reloaded on the device and the displays are
                // refreshed; IsDiscardClose is cleared so Close does not undo the import.
                CurrentDevice.PresetReloadOnTheFly((byte)CurrentDevice.CurrentPreset.ID);
                CurrentDevice.RefreshAllDisplays();
                CloseMe();
            }
        }

        //FILE OPERATIONS
        private bool SaveToFile(byte[] dat, string defaultName = "Preset.aPres")
        {
            //No data no save
            if (dat == null) { return false; }

            //Dialog
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = defaultName;
            dialog.DefaultExt = ".aPres";
            dialog.Filter = "Zaldatia Presets (.aPres)|*.aPres";

            //Show dialog
            bool? result = dialog.ShowDialog();

            //Cancelled
            if (result != true) { return false; }

            string path = dialog.FileName;

            // Line one is the header, line two the version, line three the name, and line four the
            // bank as hex text built below.
            string[] fileOut = new string[] { "D400 Preset", "1.0", defaultName, "" };

            foreach (byte bi in dat)
            {
                // Each byte becomes two uppercase hex digits, so 0x0A gives "0A" and a 1024-byte
                // bank gives the 2048 characters that import expects.
                fileOut[3] += bi.ToString("X2");
            }

            try
            {
                File.WriteAllLines(path, fileOut);
            }
            catch
            {
                // A write failure shows a message, and the method returns false.
                System.Windows.MessageBox.Show("Error while saving. Please choose another location!", "Error");
                return false;
            }

            return true;
        }

        private bool ImportAndSaveToDevice()
        {
            // Import copies into the loaded bank buffer, so nothing can be imported before a bank
            // has been read.
            if (rawBankData == null) { return false; }

            OpenFileDialog dialog = new OpenFileDialog
            {
                DefaultExt = ".aPres",
                Filter = "Zaldatia Presets (.aPres)|*.aPres"
            };
            string appDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string presetDir = appDir + "\\Presets";
            // The Presets folder next to the executable is offered as a shortcut only when it
            // exists.
            if (Directory.Exists(presetDir))
            {
                dialog.CustomPlaces.Add(new FileDialogCustomPlace(presetDir));
            }

            bool? result = dialog.ShowDialog();

            if (result != true) { return false; }

            string path = dialog.FileName;
            string[] fileIn;
            try
            {
                fileIn = File.ReadAllLines(path);
            }
            catch
            {
                System.Windows.MessageBox.Show("Error opening file. Please make sure file is readable.");
                return false;
            }
            try
            {
                // A file with fewer than four lines throws on indexing and lands in the same catch
                // as a wrong header or version.
                if(fileIn[0] != "D400 Preset" || fileIn[1] != "1.0") { throw new Exception(); }

                string name = fileIn[2];
                string dat = fileIn[3];

                // Exactly 1024 bytes' worth of hex digits is required; any other length is
                // rejected.
                if (dat.Length != 1024 * 2) { throw new Exception(); }

                //Convert, into the loaded bank only once every byte parsed
                byte[] imported = new byte[1024];
                for(int i = 0; i < 1024; i++)
                {
                    string conv = dat[i * 2].ToString() + dat[i * 2 + 1].ToString();
                    imported[i] = (byte)int.Parse(conv, System.Globalization.NumberStyles.HexNumber);
                }
                // Bytes are copied only after all 1024 have parsed, so one bad digit leaves
                // rawBankData unchanged.
                imported.CopyTo(rawBankData, 0);

                // Setting the name runs the TextChanged validation; the Save(true) that follows
                // then writes the bank and this name to the device.
                TxBName.Text = name;
            }
            catch
            {
                System.Windows.MessageBox.Show("Error importing file. This file isn't a valid preset file.");
                return false;
            }

            //Save to device
            Save(true);

            return true;
        }

        private void RadBtnAss1to8ModeKnobs_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            Update1to8ModeSetting(0);
        }

        private void RadBtnAss1to8ModeNormal_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            Update1to8ModeSetting(1);
        }

        /// <summary>
        /// Unlike the volume box, this one is direct: checked sends 1 and unchecked sends 0.
        /// </summary>
        private void Chk1to8UpDownChanSwitch_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            Update1to8UpDownChanSwitchModeSetting(1);
        }

        private void Chk1to8UpDownChanSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            Update1to8UpDownChanSwitchModeSetting(0);
        }

        private void ChkIgnoreNewFaderPosses_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            UpdateFaderOptions();
        }

        /// <summary>
        /// Both fader handlers send the same command, which reads the checkbox state and the
        /// current decrease value.
        /// </summary>
        private void ChkIgnoreNewFaderPosses_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            UpdateFaderOptions();
        }

        private void UpdateMaxFaderPosDisplay()
        {
            TxBMaxFaderPos.Text = (16383 - currentMaxFaderPosDecreaseVal).ToString();
        }

        private void BtnPlus_Click(object sender, RoutedEventArgs e)
        {
            //Bank not loaded yet
            if (rawBankData == null) { return; }

            // Plus lowers the decrease value and so raises the maximum, stopping at 0, which gives
            // 16383. The command is still sent at the limit.
            if (currentMaxFaderPosDecreaseVal > 0)
            {
                currentMaxFaderPosDecreaseVal--;                
            }

            UpdateMaxFaderPosDisplay();
            
            UpdateFaderOptions();
        }

        private void BtnMinus_Click(object sender, RoutedEventArgs e)
        {
            //Bank not loaded yet
            if (rawBankData == null) { return; }

            // Minus is capped at 250, so the lowest maximum shown is 16383 - 250 = 16133.
            if(currentMaxFaderPosDecreaseVal < 250)
            {
                currentMaxFaderPosDecreaseVal++;
            }

            UpdateMaxFaderPosDisplay();

            UpdateFaderOptions();
        }
    }
}
