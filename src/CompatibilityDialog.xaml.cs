/*
 * Edits five compatibility flags stored in the current preset's raw bank. The constructor disables
 * every control and asks the device to read the bank; CurrentDevice_BankRead keeps the returned
 * array and LoadOptionsFromRaw fills the checkboxes and enables them. Checkbox changes are written
 * into that same array, and Save sends them to the device only when the Save button is pressed.
 * Closing unsubscribes from BankRead and, unless Save ran, calls ResetPreviewOptions for the
 * preset.
 */
using System.Windows;
using System.Windows.Controls;

namespace DradeTia
{
    /// <summary>
    /// Interaction logic for CompatibilityDialog.xaml
    /// </summary>
    public partial class CompatibilityDialog : DialogPage
    {
        private D400 CurrentDevice;
        /// <summary>
        /// Holds the array passed to CurrentDevice_BankRead, not a copy. It stays null until a
        /// matching read succeeds, and Save and Chk_Checked do nothing while it is null.
        /// </summary>
        private byte[] rawBankData;
        /// <summary>
        /// Starts true and only BtnSave_Click clears it, so every other way of closing resets the
        /// preview options in Close.
        /// </summary>
        private bool IsDiscardClose = true;

        public CompatibilityDialog(D400 CurrentDevice)
        {
            InitializeComponent();
            EnableConfigKnobs(false);

            this.CurrentDevice = CurrentDevice;
            // The handler is attached before ReadBank is called so that a reply raised during or
            // after the request still reaches it.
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
            this.CloseMe();
        }

        /// <summary>
        /// Fires, when anyone clicks on the Discard button
        /// </summary>
        private void BtnDiscard_Click(object sender, RoutedEventArgs e)
        {
            this.CloseMe();
        }

        /// <summary>
        /// Fires, when anyone clicks on the Close button
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseMe();
        }

        /// <summary>
        /// Returns true in every case, including when forced is false. The `-=` with a new delegate
        /// instance still detaches the earlier handler because delegates with the same target and
        /// method compare equal.
        /// </summary>
        public override bool Close(bool forced)
        {
            EnableConfigKnobs(false);
            CurrentDevice.BankRead -= new D400.BankReadEventHandler(CurrentDevice_BankRead);

            if (IsDiscardClose)
            {
                CurrentDevice.ResetPreviewOptions((byte)CurrentDevice.CurrentPreset.ID);
            }
           
            return true;
        }

        private void Chk_Checked(object sender, RoutedEventArgs e)
        {
            // LoadOptionsFromRaw sets IsChecked while the checkboxes are disabled, so this guard
            // keeps those programmatic changes from being written back into the bank.
            if (!(sender as CheckBox).IsEnabled) return;
            if (rawBankData == null) return;

            // Each option takes an even offset from 32 to 40 and is stored as 1 or 0. Nothing is
            // sent to the device here; the change waits for Save.
            rawBankData[32] = (byte)(ChkPan.IsChecked == true ? 1 : 0);
            rawBankData[34] = (byte)(Chk1to8.IsChecked == true ? 1 : 0);
            rawBankData[36] = (byte)(ChkEQ.IsChecked == true ? 1 : 0);
            rawBankData[38] = (byte)(ChkAssignableRings.IsChecked == true ? 1 : 0);
            rawBankData[40] = (byte)(ChkAssignable12Magic.IsChecked == true ? 1 : 0);
        }

        /// <summary>
        /// Saves the current options to the device
        /// </summary>
        private void Save()
        {
            if (rawBankData != null)
            {
                // The five option bytes are sent as a command first, then the whole bank is
                // written.
                CurrentDevice.SendCommand(
                    new byte[] { 0x26, 0xd1, rawBankData[32], rawBankData[34], rawBankData[36], rawBankData[38], rawBankData[40] }
                    );
                CurrentDevice.WriteRawDataToDevice((DataBankID)CurrentDevice.CurrentPreset.ID, rawBankData);
            }
        }

        private void CurrentDevice_BankRead(DataBankID dataBank, byte[] rawData, bool error)
        {
            // Replies for other banks, and failed reads, are ignored, so the controls stay
            // disabled until a good read of the current preset arrives.
            if ((int)dataBank != CurrentDevice.CurrentPreset.ID || error) return;

            rawBankData = rawData;
            LoadOptionsFromRaw(rawData);
        }

        private void EnableConfigKnobs(bool enable)
        {
            Chk1to8.IsEnabled = enable;
            ChkAssignable12Magic.IsEnabled = enable;
            ChkAssignableRings.IsEnabled = enable;
            ChkEQ.IsEnabled = enable;
            ChkPan.IsEnabled = enable;
            BtnSave.IsEnabled = enable;
        }

        private void LoadOptionsFromRaw(byte[] rawData)
        {
            EnableConfigKnobs(false);

            // Only the exact value 1 counts as checked. Any other value, such as 255, shows the
            // box unchecked.
            ChkPan.IsChecked = rawData[32] == 1;
            Chk1to8.IsChecked = rawData[34] == 1;
            ChkEQ.IsChecked = rawData[36] == 1;
            ChkAssignableRings.IsChecked = rawData[38] == 1;
            ChkAssignable12Magic.IsChecked = rawData[40] == 1;
            
            EnableConfigKnobs(true);
        }
    }
}
