/*
 * Edits the encoder settings of a D400's current preset. The constructor disables Save and
 * Discard, binds to the device and asks it to read the preset's data bank; CurrentDevice_BankRead
 * keeps the returned bytes, loads each LED ring's options from them, shows the rings grouped and
 * enables the buttons. Save patches those bytes from the rings in UpdateRawData, writes them back
 * and asks the device to reload the preset, and Close removes the BankRead handler.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DradeTia
{
    public partial class EncoderDialog : DialogPage
    {
        bool IsDiscardClose = true;
        private D400 CurrentDevice;
        private byte[] rawBankData;

        /// <summary>
        /// The device passed in is expected to be a D400; the buttons stay disabled until
        /// CurrentDevice_BankRead accepts this preset's bank.
        /// </summary>
        public EncoderDialog(Device curDev)
        {
            this.InitializeComponent();
            this.EnableConfigKnobs(false);
            CurrentDevice = curDev as D400;
            this.DataContext = CurrentDevice;
            CurrentDevice.BankRead += new D400.BankReadEventHandler(CurrentDevice_BankRead);
            CurrentDevice.ReadBank((DataBankID)CurrentDevice.CurrentPreset.ID);
        }

        void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            Save();
            IsDiscardClose = false;
            this.CloseMe();
        }

        void BtnDiscard_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        /// <summary>
        /// Returns true whether or not the close is forced; the handler removed here equals the one
        /// added in the constructor by delegate equality.
        /// </summary>
        public override bool Close(bool forced)
        {
            EnableConfigKnobs(false);
            CurrentDevice.BankRead -= new D400.BankReadEventHandler(CurrentDevice_BankRead);

            return true;
        }

        private void Save()
        {
            // Until a bank has been read there is nothing to patch, so Save does nothing;
            // otherwise the bytes are patched, written for the current preset, and then the preset
            // is reloaded by its ID.
            if (rawBankData != null)
            {
                byte[] tmpData = UpdateRawData(CurrentDevice.Transport.lsRings);
                CurrentDevice.WriteRawDataToDevice((DataBankID)CurrentDevice.CurrentPreset.ID, tmpData);
                CurrentDevice.PresetReloadOnTheFly((byte)CurrentDevice.CurrentPreset.ID);
            }
        }

        private void EnableConfigKnobs(bool enable)
        {
            BtnSave.IsEnabled = enable;
            BtnDiscard.IsEnabled = enable;
            // Enabling hides the loading text; disabling does not show it again.
            if (enable == true)
                TxBLoading.Visibility = System.Windows.Visibility.Collapsed;
        }

        void CurrentDevice_BankRead(DataBankID dataBank, byte[] rawData, bool error)
        {
            // Replies for another bank, or with the error flag set, are dropped and the buttons
            // stay disabled.
            if (dataBank != (DataBankID)CurrentDevice.CurrentPreset.ID || error == true)
                return;

            // The array reference is kept, not copied, so UpdateRawData later edits this same
            // buffer.
            rawBankData = rawData;

            foreach (LedRingElement re in CurrentDevice.Transport.lsRings)
            {
                re.LoadOptionsFromRaw(rawData);
            }

            // The view is set up only on the first accepted read; GetDefaultView returns one
            // shared view per collection, so the count check keeps the GroupeName grouping from
            // being added twice.
            if (LsBKnobs.ItemsSource == null)
            {
                ICollectionView cvRings = CollectionViewSource.GetDefaultView(CurrentDevice.Transport.lsRings);
                if (cvRings.GroupDescriptions.Count == 0)
                {
                    cvRings.GroupDescriptions.Add(new PropertyGroupDescription("GroupeName"));
                }
                LsBKnobs.ItemsSource = cvRings;
            }
            EnableConfigKnobs(true);
        }

        /// <summary>
        /// Offers every RingLedMode value in Enum.GetValues order.
        /// </summary>
        private void ComboBoxRingMode_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.ComboBox).ItemsSource = from RingLedMode ringMode in System.Enum.GetValues(typeof(RingLedMode))
                                                                                    select ringMode;
        }

        private void ComboBoxEncoderSendMode_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.ComboBox).ItemsSource = from EncoderSendMode sendMode in System.Enum.GetValues(typeof(EncoderSendMode))
                                                                       select sendMode;
        }

        private byte[] UpdateRawData(ObservableCollection<LedRingElement> ls)
        {
            // Same array as rawBankData, so the stored bank is changed in place and then returned.
            byte[] rawDataWorked = rawBankData;
            byte CheckBoxShortCuts = 0x00;
            foreach (LedRingElement ringElement in ls)
            {
                byte curRingMode = (byte)ringElement.CurrentRingMode;
                byte curEncoderSendMode = (byte)ringElement.CurrentEncoderSendMode;

                // Keeps the low five bits at ID + 512 and puts the send mode in bits 5–7: a byte
                // 0xFF with mode 2 becomes 0x1F | 0x40 = 0x5F.
                rawDataWorked[ringElement.InternalID + 512] &= 0x1F;
                rawDataWorked[ringElement.InternalID + 512] |= (byte)(curEncoderSendMode << 5);

                switch (ringElement.InternalID)
                {
                    case DeviceConsts.D400Consts.IDEncoderVolUp:
                    case DeviceConsts.D400Consts.IDEncoderVolDown:
                    case DeviceConsts.D400Consts.IDEncoderPanUp:
                    case DeviceConsts.D400Consts.IDEncoderPanDown:
                        {
                            // ID + 0x3C0 − 3 + 32 puts VolUp (0x03) at 0x3E0 and PanDown (0x06) at
                            // 0x3E3, so the bank must be at least 0x3E4 bytes long.
                            rawDataWorked[ringElement.InternalID + 0x3c0 - 3 + 32] = curRingMode;
                            break;
                        }
                    case DeviceConsts.D400Consts.IDEncoderA1e1:
                    case DeviceConsts.D400Consts.IDEncoderA1e2:
                    case DeviceConsts.D400Consts.IDEncoderA1e3:
                    case DeviceConsts.D400Consts.IDEncoderA1e4:

                    case DeviceConsts.D400Consts.IDEncoderA2e1:
                    case DeviceConsts.D400Consts.IDEncoderA2e2:
                    case DeviceConsts.D400Consts.IDEncoderA2e3:
                    case DeviceConsts.D400Consts.IDEncoderA2e4:
                        {
                            // ID + 0x3C0 − 16 maps A1e1–A1e4 (0x10–0x13) to 0x3C0–0x3C3 and
                            // A2e1–A2e4 (0x20–0x23) to 0x3D0–0x3D3; IDs matching neither case get
                            // no ring mode byte.
                            rawDataWorked[ringElement.InternalID + 0x3c0 - 16] = curRingMode;
                            break;
                        }
                }

                // Eight IDs each own one bit index of the shortcut byte, passed to SetBit with
                // whether the ring is enabled; Gain1 has index 0 and A2e2 index 7.
                switch (ringElement.InternalID)
                {
                    case DeviceConsts.D400Consts.IDEncoderGain1:
                        {
                            CheckBoxShortCuts = Funcs.SetBit(CheckBoxShortCuts, 0, (ringElement.IsEnabled == true));
                            break;
                        }
                    case DeviceConsts.D400Consts.IDEncoderGain2:
                        {
                            CheckBoxShortCuts = Funcs.SetBit(CheckBoxShortCuts, 1, (ringElement.IsEnabled == true));
                            break;
                        }
                    case DeviceConsts.D400Consts.IDEncoderGain3:
                        {
                            CheckBoxShortCuts = Funcs.SetBit(CheckBoxShortCuts, 2, (ringElement.IsEnabled == true));
                            break;
                        }
                    case DeviceConsts.D400Consts.IDEncoderGain4:
                        {
                            CheckBoxShortCuts = Funcs.SetBit(CheckBoxShortCuts, 3, (ringElement.IsEnabled == true));
                            break;
                        }
                    case DeviceConsts.D400Consts.IDEncoderVolDown:
                        {
                            CheckBoxShortCuts = Funcs.SetBit(CheckBoxShortCuts, 4, (ringElement.IsEnabled == true));
                            break;
                        }
                    case DeviceConsts.D400Consts.IDEncoderPanDown:
                        {
                            CheckBoxShortCuts = Funcs.SetBit(CheckBoxShortCuts, 5, (ringElement.IsEnabled == true));
                            break;
                        }
                    case DeviceConsts.D400Consts.IDEncoderA1e2:
                        {
                            CheckBoxShortCuts = Funcs.SetBit(CheckBoxShortCuts, 6, (ringElement.IsEnabled == true));
                            break;
                        }
                    case DeviceConsts.D400Consts.IDEncoderA2e2:
                        {
                            CheckBoxShortCuts = Funcs.SetBit(CheckBoxShortCuts, 7, (ringElement.IsEnabled == true));
                            break;
                        }
                }
            }
            // The byte starts at zero and is written whole, so the bank's old value at 0x16 is
            // replaced, not merged.
            rawDataWorked[0x16] = CheckBoxShortCuts;

            return rawDataWorked;
        }
    }
}
