/*
 * Edits the display options of the current preset's raw bank and previews each change on the
 * device as it is made. As in the other dialogs, the constructor disables the controls and
 * requests the bank. CurrentDevice_BankRead stores the array and loads it, filling in defaults if
 * the bank looks blank. Each change updates bytes 42 to 50 and sends them through
 * TransmitPreviewOptions. Save sends the same bytes again and writes the whole bank, and a close
 * without Save resets the preview.
 */
using System.Windows;
using System.Windows.Controls;

namespace DradeTia
{
    /// <summary>
    /// Interaction logic for DisplayDialog.xaml
    /// </summary>
    public partial class DisplayDialog : DialogPage
    {
        private D400 CurrentDevice;
        private byte[] rawBankData;
        private bool IsDiscardClose = true;

        public DisplayDialog(Device curDev)
        {
            InitializeComponent();
            EnableConfigKnobs(false);

            // The caller must pass a D400; for any other Device the `as` cast gives null.
            // DataContext then exposes the device to the XAML bindings.
            CurrentDevice = curDev as D400;
            this.DataContext = CurrentDevice;

            CurrentDevice.BankRead += new D400.BankReadEventHandler(CurrentDevice_BankRead);
            CurrentDevice.ReadBank((DataBankID)CurrentDevice.CurrentPreset.ID);
        }


        /// <summary>
        /// Fires, when anyone clicks on the Save/Close button
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            Save();
            IsDiscardClose = false;
            CloseMe();
        }

        /// <summary>
        /// Fires, when anyone clicks on the Discard button
        /// </summary>
        private void BtnDiscard_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        /// <summary>
        /// Fires, when anyone clicks on the Close button
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        public override bool Close(bool forced)
        {
            EnableConfigKnobs(false);
            CurrentDevice.BankRead -= new D400.BankReadEventHandler(CurrentDevice_BankRead);

            if (IsDiscardClose)
                CurrentDevice.ResetPreviewOptions((byte)CurrentDevice.CurrentPreset.ID);

            return true;
        }

        private void Chk_Checked(object sender, RoutedEventArgs e)
        {
            // Cast to FrameworkElement rather than CheckBox so that controls of different types
            // can share this handler. The guard ignores changes that LoadOptionsFromRaw makes
            // while the controls are disabled.
            if (!(sender as FrameworkElement).IsEnabled) return;
            if (rawBankData == null) return;

            rawBankData[42] = (byte)(ChkShowClipping.IsChecked == true ? 1 : 0);
            rawBankData[44] = (byte)(ChkAutoDrop.IsChecked == true ? 1 : 0);
            // Stereo is stored as 1 and anything else as 0, so the mono radio button needs no byte
            // of its own.
            rawBankData[46] = (byte)(RadBtnMeterModeStereo.IsChecked == true ? 1 : 0);

            // Byte 50 packs three line options. The two show checkboxes go in inverted as bits 0
            // and 1, and the flip checkbox goes in as bit 2.
            byte flags = 0;
            flags = Funcs.SetBit(flags, 0, !(bool)ChkShowLine1.IsChecked);
            flags = Funcs.SetBit(flags, 1, !(bool)ChkShowLine2.IsChecked);
            flags = Funcs.SetBit(flags, 2, (bool)ChkFlipLines.IsChecked);
            rawBankData[50] = flags;

            // The change is shown on the device at once but not stored there. Close undoes it
            // unless Save ran.
            TransmitPreviewOptions();
        }

        // Transmits the current state without storing it in the device's memory
        private void TransmitPreviewOptions()
        {
            // Always sends all five display bytes in the order 42, 44, 46, 48, 50, so the caller
            // must make sure rawBankData is not null.
            CurrentDevice.SendCommand(
                new byte[] { 0x26, 0xd2, rawBankData[42], rawBankData[44], rawBankData[46], rawBankData[48], rawBankData[50] }
                );
        }

        /// <summary>
        /// Saves the current options to the device
        /// </summary>
        private void Save()
        {
            if (rawBankData != null)
            {
                TransmitPreviewOptions();
                CurrentDevice.WriteRawDataToDevice((DataBankID)CurrentDevice.CurrentPreset.ID, rawBankData);
            }
        }

        private void CurrentDevice_BankRead(DataBankID dataBank, byte[] rawData, bool error)
        {
            if ((int)dataBank != CurrentDevice.CurrentPreset.ID || error) return;

            rawBankData = rawData;
            LoadOptionsFromRaw(rawData);
        }


        private void EnableConfigKnobs(bool enable)
        {
            ChkShowClipping.IsEnabled = enable;
            ChkAutoDrop.IsEnabled = enable;
            RadBtnMeterModeMono.IsEnabled = enable;
            RadBtnMeterModeStereo.IsEnabled = enable;
            SldDropSpeed.IsEnabled = enable;
            ChkShowLine1.IsEnabled = enable;
            ChkShowLine2.IsEnabled = enable;
            ChkFlipLines.IsEnabled = enable;

            BtnSave.IsEnabled = enable;
            BtnDiscard.IsEnabled = enable;
        }

        private void LoadOptionsFromRaw(byte[] rawData)
        {
            EnableConfigKnobs(false);
            // A clip byte of 255 is treated as an uninitialised bank. All five display bytes are
            // replaced in the shared array, so a later Save writes these defaults to the device.
            if (rawData[42] == 255)
            {
                rawData[42] = DeviceDefines.StandardDisplayClipEnabled;
                rawData[44] = DeviceDefines.StandardDisplayAutoDropEnabled;
                rawData[46] = DeviceDefines.StandardDisplayStereoModeEnabled;
                rawData[48] = DeviceDefines.StandardDisplayAutoDropSpeed;
                rawData[50] = DeviceDefines.StandardDisplayDisplayMode;
            }
            // 0 selects mono; 1 and any other value select stereo, so a 0 or 1 mismatch never
            // leaves both radio buttons unchecked.
            switch (rawData[46])
            {
                case 0:
                    RadBtnMeterModeMono.IsChecked = true;
                    break;
                case 1:
                default:
                    RadBtnMeterModeStereo.IsChecked = true;
                    break;
            }
            ChkShowClipping.IsChecked = rawData[42] == 1;
            ChkAutoDrop.IsChecked = rawData[44] == 1;

            SldDropSpeed.Value = rawData[48];
            // When called from CurrentDevice_BankRead, rawBankData and rawData refer to the same
            // array, so these bits match the possibly defaulted rawData.
            ChkShowLine1.IsChecked = !Funcs.GetBit(rawBankData[50], 0);
            ChkShowLine2.IsChecked = !Funcs.GetBit(rawBankData[50], 1);
            ChkFlipLines.IsChecked = Funcs.GetBit(rawBankData[50], 2);
            EnableConfigKnobs(true);
        }

        private void SldDropSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This handler has no null check on rawBankData. It relies on the slider being enabled
            // only after LoadOptionsFromRaw, which runs once the bank has been stored.
            if (!(sender as FrameworkElement).IsEnabled) return;

            // The cast drops any fractional part, so a slider value of 63.7 is stored as 63.
            rawBankData[48] = (byte)SldDropSpeed.Value;
            TransmitPreviewOptions();
        }

        private void BtnTestDrop_Click(object sender, RoutedEventArgs e)
        {
            // Sends a fixed two-byte command that uses no bank data, so it works even before the
            // bank has loaded.
            CurrentDevice.SendCommand(new byte[] { 0x0A, 0x20 });
        }
    }
}
