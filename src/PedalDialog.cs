/*
 * Edits the sustain and expression pedal settings of the device's current preset. The constructor
 * disables the controls, subscribes to the device's HID, MIDI and bank-read events, sends two
 * fixed commands and asks for the preset's bank. When that bank arrives, its bytes are kept in
 * rawBankData and mirrored into the controls, which are enabled only then. Each control change
 * sends a command to the device at once and patches the matching byte of rawBankData, so Save can
 * write the whole bank back. Close unsubscribes from the events and, unless Save ran, asks the
 * device to reset the preset's preview options.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Resources;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using DradeTia.Resources;

namespace DradeTia
{
    public partial class PedalDialog : DialogPage
    {
        D400 CurrentDevice;
        /// <summary>
        /// Copy of the current preset's bank as last read, with control edits written into byte 4
        /// (expression invert) and byte 6 (sustain type); it stays null until a matching bank
        /// arrives, and Save writes nothing in that case.
        /// </summary>
        Byte[] rawBankData;
        /// <summary>
        /// Stays true unless the dialog closes through Save, in which case Close skips resetting
        /// the preview options.
        /// </summary>
        private bool IsDiscardClose = true;

        public PedalDialog(D400 CurrentDevice)
        {
            InitializeComponent();

            // Controls stay disabled until the bank is read, so their Checked handlers return
            // early and rawBankData, still null, is not touched.
            this.EnableConfigKnobs(false);
            this.PrBExpression.Value = 0;

            this.CurrentDevice = CurrentDevice;
            CurrentDevice.HIDMessageReceived += CurrentDevice_HIDMessageReceived;
            CurrentDevice.MidiMessageReceived += CurrentDevice_MidiMessageReceived;

            CurrentDevice.SendCommand(new byte[] { 0x0A, 0x01, 0x01 });
            CurrentDevice.SendCommand(new byte[] { 0x0A, 0x02 });

            CurrentDevice.BankRead += CurrentDevice_BankRead;
            // The bank ID is the current preset's ID cast to DataBankID; CurrentDevice_BankRead
            // compares against the same cast to ignore replies for other banks.
            CurrentDevice.ReadBank((DataBankID)CurrentDevice.CurrentPreset.ID);
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            Save();
            // Cleared after Save and before CloseMe, so that a following Close keeps the written
            // settings instead of resetting the preview.
            IsDiscardClose = false;
            CloseMe();
        }

        private void BtnDiscard_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        /// <summary>
        /// Returns true in every case, so the dialog never refuses to close; disabling the controls
        /// first makes their Checked handlers return early for any change raised while closing.
        /// </summary>
        public override bool Close(bool forced)
        {
            this.EnableConfigKnobs(false);
            CurrentDevice.BankRead -= CurrentDevice_BankRead;
            CurrentDevice.HIDMessageReceived -= CurrentDevice_HIDMessageReceived;
            CurrentDevice.MidiMessageReceived -= CurrentDevice_MidiMessageReceived;

            if(IsDiscardClose)
                CurrentDevice.ResetPreviewOptions((byte)CurrentDevice.CurrentPreset.ID);

            return true;
        }

        private void Save()
        {
            if (rawBankData != null)
                CurrentDevice.WriteRawDataToDevice((DataBankID)CurrentDevice.CurrentPreset.ID, rawBankData);
        }

        private void CurrentDevice_BankRead(DataBankID dataBank, Byte[] rawData, bool error)
        {
            // Replies for other banks and failed reads are ignored, so the controls keep whatever
            // they showed before.
            if(((DataBankID)CurrentDevice.CurrentPreset.ID != dataBank) || error)
                return;

            this.rawBankData = rawData;
            LoadOptionsFromRaw(rawData);
        }

        private void EnableConfigKnobs(bool enable)
        {
            this.RadBtnSustainNormallyClosed.IsEnabled = enable; 
            this.RadBtnSustainNormallyOpened.IsEnabled = enable;
            this.RadBtnSustainPlugnPlay.IsEnabled = enable;

            this.ChkExpreschnInvert.IsEnabled = enable;

            this.BtnSave.IsEnabled = enable;
            this.BtnDetect.IsEnabled = enable;
        }

        private void LoadOptionsFromRaw(byte[] rawData)
        {
            // Controls are disabled while being set, so their Checked handlers return early and
            // setting them here neither sends commands nor writes back into rawBankData.
            EnableConfigKnobs(false);

            // Byte 6 holds the sustain type: 3 selects normally opened, 4 normally closed, and any
            // other value, for example 0 or 1, plug-and-play.
            switch(rawData[6])
            {
                case 3:
                    RadBtnSustainNormallyOpened.IsChecked = true;
                    break;

                case 4:
                    RadBtnSustainNormallyClosed.IsChecked = true;
                    break;

                default:
                    RadBtnSustainPlugnPlay.IsChecked = true;
                    // PlugnPlay was just checked, so RefreshPedals takes its first branch and
                    // sends the plug-and-play command directly, which the disabled radio button's
                    // own handler would not.
                    RefreshPedals();
                    break;
            }

            // A value of 1 in byte 4 checks the invert box; any other value leaves the box as it
            // is.
            if(rawData[4] == 1)
            {
                ChkExpreschnInvert.IsChecked = true;
            }

            // Enabling only after every control is set means only later changes get past the
            // IsEnabled guard in the Checked handlers.
            EnableConfigKnobs(true);
        }

        private void CurrentDevice_MidiMessageReceived(MidiMessage Message)
        {
            // Data1 selects the controller: for the expression pedal, Data2 moves the progress
            // bar; for the sustain pedal, a Data2 of 0x02 lights the pressed indicator blue and
            // any other value turns it grey.
            if(Message.Data1 == DeviceConsts.D400Consts.IDExpreschnPedal)
            {
                this.PrBExpression.Value = Message.Data2;
            }
            else if(Message.Data1 == DeviceConsts.D400Consts.IDKnobSustainPedal) //sustain pedal pressed
            {
                if(Message.Data2 == 0x02)
                {
                    this.ElipSustainPressed.Fill = Zeugs.BrushConnectedBlue;
                }
                else
                {
                    this.ElipSustainPressed.Fill = Zeugs.BrushConnectedGrey;
                }
            }
        }

        private void CurrentDevice_HIDMessageReceived(ComMessage Message)
        {
            // Only messages with 0x2A in Data[1] are handled; Data[2] then selects the response
            // group, Data[3] the item, and Data[4] carries the value.
            if(Message.Data[1] != 0x2A)
                return;

            if(Message.Data[2] == 0x31) //responses
            {
                if(Message.Data[3] == 0x01) //pedal type + state
                {
                    String state = "?";

                    // Data[4] values other than 0x01 to 0x03 leave the label showing a question
                    // mark.
                    switch(Message.Data[4])
                    {
                        case 0x01:
                            state = "Normally Closed";
                            break;
                        case 0x02:
                            state = "Normally Opened";
                            break;
                        case 0x03:
                            state = Texts.tPedalsDlgWaitingFor;
                            break;
                    }

                    LblType.Text = state;
                }
                else if(Message.Data[3] == 0x02) //pedal jack connected
                {
                    // Zero shows the connected indicator grey; any non-zero value shows it blue.
                    if(Message.Data[4] == 0x00)
                    {
                        this.ElipSustainConnected.Fill = Zeugs.BrushConnectedGrey;
                    }
                    else
                    {
                        this.ElipSustainConnected.Fill = Zeugs.BrushConnectedBlue;
                    }
                }
            }
            else if(Message.Data[2] == 0x0A) //preview data responses
            {
                if(Message.Data[3] == 0x01) //current expression pedal
                {
                    this.PrBExpression.Value = Message.Data[4];
                }
            }
        }

        private void ChkExpreschnInvert_Checked(object sender, RoutedEventArgs e)
        {
            // Skips events raised while the controls are disabled, which happens while
            // LoadOptionsFromRaw or Close sets them.
            if(!(sender as FrameworkElement).IsEnabled)
                return;

            // Checked and Unchecked both land here, so the command and byte 4 carry the box's
            // current state: 0x01 when checked, 0x00 when cleared.
            CurrentDevice.SendCommand(new byte[] { 0x26, 0xA1, (byte)((sender as CheckBox).IsChecked.Value? 0x01 : 0x00) });
            CurrentDevice.SendCommand(new byte[] { 0x0A, 0x01, 0x00 }); //preview expr pedal once to invoke change events
            // rawBankData is set by this point because the controls are enabled only after a bank
            // has been loaded into it.
            this.rawBankData[4] = (byte)((sender as CheckBox).IsChecked.Value? 0x01 : 0x00);
        }

        private void ChkExpreschnInvert_Unchecked(object sender, RoutedEventArgs e)
        {
            ChkExpreschnInvert_Checked(sender, e);
        }

        private void RadBtnSustainNormallyClosed_Checked(object sender, RoutedEventArgs e)
        {
            if(!(sender as FrameworkElement).IsEnabled)
                return;

            // Each sustain button sends its code and stores the same code in byte 6, matching what
            // LoadOptionsFromRaw reads back: 0x04 normally closed, 0x03 normally opened, 0x01
            // plug-and-play.
            CurrentDevice.SendCommand(new byte[] { 0x26, 0xA2, 0x04 });
            this.rawBankData[6] = 0x04;
        }

        private void RadBtnSustainNormallyOpened_Checked(object sender, RoutedEventArgs e)
        {
            if(!(sender as FrameworkElement).IsEnabled)
                return;

            CurrentDevice.SendCommand(new byte[] { 0x26, 0xA2, 0x03 });
            this.rawBankData[6] = 0x03;
        }

        private void RadBtnSustainPlugnPlay_Checked(object sender, RoutedEventArgs e)
        {
            if(!(sender as FrameworkElement).IsEnabled)
                return;

            CurrentDevice.SendCommand(new byte[] { 0x26, 0xA2, 0x01 });
            this.rawBankData[6] = 0x01;
        }

        private void BtnDetect_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshPedals();
        }

        /// <summary>
        /// If plug-and-play is already selected, this resends its command; otherwise checking the
        /// button runs RadBtnSustainPlugnPlay_Checked, which sends the same command when the
        /// controls are enabled.
        /// </summary>
        private void RefreshPedals()
        {
            if(this.RadBtnSustainPlugnPlay.IsChecked.Value)
            {
                CurrentDevice.SendCommand(new byte[] { 0x26, 0xA2, 0x01 });
            }
            else
            {
                this.RadBtnSustainPlugnPlay.IsChecked = true;
            }
        }
    }
}
