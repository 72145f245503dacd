/*
 * Runs a firmware update on the connected device as a state machine held in CurrentState. A chosen
 * file is decrypted, hash-checked and parsed into 1024-byte flash banks. The device is then
 * switched into update mode, and the covered bank range is erased, written bank by bank and read
 * back for comparison before the device is reset to normal mode. Each step is started by a device
 * event, not by one call: an erase confirmation arrives as a HID message, each finished bank read
 * requests the next, and reconnects end the update. ThisFirmwareReadStart and ThisFirmwareReadEnd
 * hold the bank range that erase, write and read-back share.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Threading;
using System.Windows.Threading;
using DradeTia.Resources;

using System.Globalization;
using Microsoft.Win32;

namespace DradeTia
{
    /// <summary>
    /// Interaktionslogik für FirmwareUpdateDialog.xaml
    /// </summary>
    public partial class FirmwareUpdateDialog : DialogPage
    {
        #region Vars
        D400 CurrentDevice;

        /// <summary>
        /// Set by BtnSelectFile_Click; while true, the CurrentState setter turns a request for None
        /// into WaitingForUpdatePress, so the update button stays available after an abort.
        /// </summary>
        bool FirmwareFileLoadedAndOK = false;
        /// <summary>
        /// Set by the admin update-mode button so that a "firmware OK" reply in update mode does
        /// not immediately switch the device back to normal mode; cleared by that reply.
        /// </summary>
        bool adminWantsUpdateMode = false;

        /// <summary>
        /// Index of the last bank handed to the device during writing; WriteNextBank advances it.
        /// </summary>
        int FirmwareWritePos;
        /// <summary>
        /// Number of version replies counted since BtnEcho_Click, shown against the seven reply
        /// kinds the HID handler names.
        /// </summary>
        int EchoCount = 0;

        /// <summary>
        /// Flash addresses are bank number times 0x400 (1024 bytes), so bank 13 starts at 0x3400,
        /// bank 87 ends at 0x15FFF and bank 88 starts at 0x16000.
        /// </summary>
        private const int FlashBankMainCodeStart = 0x3400;
        private const int FlashBankMainCodeEnd = 0x15FFF;
        private const int FlashBankAllOptiopnsStart = 0x16000;
        private const int FlashBankAllOptionsEnd = 0x1F3FF;

        private const int FlashBankMainCodeStartNo = 13; //(13312) Memory Start   0x3400
        private const int FlashBankMainCodeEndNo = 87;
        private const int FlashBankAllOptiopnsStartNo = 88;
        private const int FlashBankAllOptionsEndNo = 123;

        /// <summary>
        /// Every state change goes through this setter, which also keeps BtnUpdate enabled exactly
        /// while the state is WaitingForUpdatePress.
        /// </summary>
        private CurrentFirmwareUpdateState CurrentState
        {
            get { return _CurrentState; }
            set
            {
                if ((value == CurrentFirmwareUpdateState.None) && FirmwareFileLoadedAndOK)
                    _CurrentState = CurrentFirmwareUpdateState.WaitingForUpdatePress;
                else
                    _CurrentState = value;

                BtnUpdate.IsEnabled = CurrentState == CurrentFirmwareUpdateState.WaitingForUpdatePress;
            }
        }
        private CurrentFirmwareUpdateState _CurrentState;

        /// <summary>
        /// 128 slots indexed by bank number; a slot holds a 1024-byte bank or null when that bank
        /// is not part of the image.
        /// </summary>
        byte[][] readFirmwareRaw = new byte[0x80][];
        byte[][] firmwareToWriteRaw = new byte[0x80][];

        /// <summary>
        /// Bank range used by erase, write and read-back; default is the main code plus all option
        /// banks, 13 to 123.
        /// </summary>
        int ThisFirmwareReadStart = FlashBankMainCodeStartNo;
        int ThisFirmwareReadEnd = FlashBankAllOptionsEndNo;
        #endregion

        #region INIT
        public FirmwareUpdateDialog(D400 CurrentDevice, bool openedBecauseInUpdateMode = false)
        {
            InitializeComponent();

            GridAdmin.Visibility = Visibility.Hidden;
            TxBFile.Text = "";
            if (MainWindow.AdminMode)
                GridAdmin.Visibility = Visibility.Visible;

            // Set before CurrentDevice is assigned and before the handlers are attached; with no
            // file loaded yet this leaves the update button disabled.
            CurrentState = CurrentFirmwareUpdateState.None;

            this.CurrentDevice = CurrentDevice;
            // These four subscriptions are removed again in Close.
            CurrentDevice.SpecialBankRead += CurrentDevice_SpecialBankRead;
            CurrentDevice.ConnectedInUpdateMode += CurrentDevice_ConnectedInUpdateMode;
            CurrentDevice.ConnectionStateChanged += CurrentDevice_ConnectionStateChanged;
            CurrentDevice.HIDMessageReceived += CurrentDevice_HIDMessageReceived;

            TxBOutput.Text = Texts.sFirmUpWarning + System.Environment.NewLine + System.Environment.NewLine;

            // When the dialog opens because the device already reports update mode, the
            // update-mode path runs at once; otherwise the device is asked for firmware status and
            // version.
            if (openedBecauseInUpdateMode)
                DeviceConnectedInUpdateMode();
            else
                CheckFirmwareAndVersion();

            if (System.Diagnostics.Debugger.IsAttached)
                AppendToOutput("Ohne Debugger!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!", false);
            
            AppendToOutput("Raw Midi Fenschder zumachen!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!", true);
        }
        #endregion

        #region HIDMEssages and StateChange
        void CurrentDevice_HIDMessageReceived(ComMessage Message)
        {
            
            // Only messages with these two leading bytes are handled; everything else on the HID
            // channel is ignored.
            if (Message.Data[1] != 0x2A || Message.Data[2] != 0x20)
                return;

            // Reply to GetPICVersions: Data[5] picks the component, Data[4] the fader number, and
            // Data[6] the version, shown with a dot after its first digit, e.g. 23 becomes "2.3".
            if (Message.Data[3] == 0x0B)
            {
                String txt = "";

                switch (Message.Data[5])
                {
                    case 0x01:
                        txt = "Transport USB";
                        break;
                    case 0x02:
                        txt = "Transport Tact";
                        break;
                    case 0x03:
                        txt = "Transport Rings";
                        break;
                    case 0x04:
                        txt = "Transport EQ";
                        break;
                    case 0x05:
                        txt = "Fader " + Message.Data[4].ToString() + " Tacts";
                        break;
                    case 0x06:
                        txt = "Fader " + Message.Data[4].ToString() + " 1to4";
                        break;
                    case 0x07:
                        txt = "Fader " + Message.Data[4].ToString() + " 5to8";
                        break;
                    default:
                        txt += ".";
                        break;
                }
                txt += " ";

                AppendToOutput(txt + Message.Data[6].ToString().Insert(1, ".") + " OK", true);
                EchoCount++;
                TxBEchoCount.Text = EchoCount.ToString() + "/7";
            }
            else if (Message.Data[3] == 0x09 && CurrentState == CurrentFirmwareUpdateState.None)
            {
                if (Message.Data[4] == 0x02)
                {
                    AppendToOutput(Texts.sFirmUpNoFirmFound, false);
                }
                else if (Message.Data[4] == 0x01)
                {

                    // A valid firmware while the device sits in update mode means the device can
                    // return to normal mode, unless the admin asked for update mode on purpose.
                    if (CurrentDevice.IsInUpdateMode && !adminWantsUpdateMode)
                    {
                        AppendToOutput(Texts.sFirmUpFirmOkSwitchToNormal, false);
                        DisableUpdateModeAndReset();
                    }
                    else
                    {
                        adminWantsUpdateMode = false;
                        AppendToOutput("Firmware OK", false);
                    }
                }
            }
            else if (Message.Data[3] == 0x0A && CurrentState == CurrentFirmwareUpdateState.None)
            {
                if (Message.Data[4] > FlashBankAllOptiopnsStartNo)
                {
                    AppendToOutput("Firmware version: " + Message.Data[4].ToString().Insert(1, "."), false);
                }
            }

            if (CurrentDevice.IsInUpdateMode)
            {

                // Erase confirmation. Only when an update is waiting for the erase does it move
                // the state to WaitingForWrite and start writing; erases started from the admin
                // buttons just log it.
                if (Message.Data[3] == 0x39 && Message.Data[4] == 0x99)
                {
                    AppendToOutput(Texts.sFirmUpFirmDeleted, false);

                    if (CurrentState == CurrentFirmwareUpdateState.WaitingForDelete)
                    {
                        CurrentState = CurrentFirmwareUpdateState.WaitingForWrite;
                        WriteFirmwareStart();
                    }
                }
            }

        }

        /// <summary>
        /// Reads are chained: each successful bank read stores the data and requests the next bank
        /// after an 88 ms pause, until ThisFirmwareReadEnd is reached. With range 13 to 87 this
        /// gives 75 reads, then ReadFirmwareFinished(false).
        /// </summary>
        void CurrentDevice_SpecialBankRead(byte dataBank, byte[] rawData, bool error)
        {
            if (MainWindow.AdminMode)
                AppendToOutput("Bank " + dataBank.ToString() + " read " + (!error).ToString().ToLower(), true);

            // Bank reads arriving outside a read step are only logged.
            if ((CurrentState != CurrentFirmwareUpdateState.WaitingForRead) && (CurrentState != CurrentFirmwareUpdateState.WaitingForReadAdmin))
                return;

            // One failed bank ends the whole read as failed.
            if (error)
            {
                ReadFirmwareFinished(true);
                return;
            }

            readFirmwareRaw[dataBank] = rawData;

            if (dataBank < ThisFirmwareReadEnd)
            {
                dataBank = (byte)(dataBank + 1);
                Thread.Sleep(88);
                CurrentDevice.ReadBank(dataBank);
            }
            else
            {
                ReadFirmwareFinished(false);
            }
        }

        void CurrentDevice_ConnectionStateChanged(ConnectionState e)
        {
            // The device reconnecting while WaitingForNormalMode marks the end of a successful
            // update; the state returns to None (or WaitingForUpdatePress if a file is loaded) and
            // the firmware is checked again.
            if (e == ConnectionState.Connected)
            {
                if (CurrentState == CurrentFirmwareUpdateState.WaitingForNormalMode)
                {
                    AppendToOutput(Texts.sFirmUpFirmUpFinished, false);

                    CurrentState = CurrentFirmwareUpdateState.None;
                    CheckFirmwareAndVersion();
                }
            }
            else if (CurrentState != CurrentFirmwareUpdateState.None && CurrentState != CurrentFirmwareUpdateState.WaitingForUpdatePress && CurrentState != CurrentFirmwareUpdateState.WaitingForUpdateMode && CurrentState !=  CurrentFirmwareUpdateState.WaitingForNormalMode)
            {
                AppendToOutput(Texts.sFirmUpTryAgain, false);
                CurrentState = CurrentFirmwareUpdateState.None;
            }
        }
        #endregion
                
        #region First Checks  

        private void CheckFirmwareAndVersion()
        {
            // Status and version are requested only in normal mode; in update mode they are not
            // asked for.
            if (!CurrentDevice.IsInUpdateMode)
            {
                CurrentDevice.GetFirmwareOK();
                CurrentDevice.GetFirmwareVersion();
            }
        }

        void CurrentDevice_ConnectedInUpdateMode()
        {
            DeviceConnectedInUpdateMode();
        }
        #endregion

        #region Close und cleanup
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        public override bool Close(bool forced)
        {
            // The dialog refuses to close while the device is in update mode, so the user cannot
            // leave it mid-update.
            if (CurrentDevice.IsInUpdateMode)
                return false;

            BtnUpdate.IsEnabled = false;
            CurrentDevice.SpecialBankRead -= CurrentDevice_SpecialBankRead;
            CurrentDevice.ConnectedInUpdateMode -= CurrentDevice_ConnectedInUpdateMode;
            CurrentDevice.ConnectionStateChanged -= CurrentDevice_ConnectionStateChanged;
            CurrentDevice.HIDMessageReceived -= CurrentDevice_HIDMessageReceived;

            return true;
        }
        #endregion

        #region TopRightButtons
        /// <summary>
        /// Load File from disk
        /// </summary>
        private bool LoadFirmwareFile()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".aFirm";
            dlg.Filter = "Zaldatia Firmware File (.aFirm)|*.aFirm";

            Nullable<bool> result = dlg.ShowDialog();
            if ((result == false) || (result == null))
                return false;

            string filename = dlg.FileName;
            TxBFile.Text = filename;
            string myFileText;
            try
            {
                myFileText = System.IO.File.ReadAllText(filename);
            }
            catch
            {
                AppendToOutput(Texts.sFirmUpOpenFailed, false);
                return false;
            }

            var LinesArray = myFileText.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            if (LinesArray.Length == 0)
            {
                AppendToOutput(Texts.sFirmUpFileCorrupt, false);
                return false;
            }

            // The last non-empty line is the hash; removing it together with the newline before it
            // leaves the encrypted body.
            string md5_fileVerification = LinesArray[LinesArray.Length - 1];
            myFileText = myFileText.Replace(Environment.NewLine + md5_fileVerification, "");

            try
            {
                myFileText = Crypto.DecryptString(myFileText);
            }
            catch
            {
                AppendToOutput(Texts.sFirmUpFileCorrupt, false);
                return false;
            }

            // The hash is computed over the decrypted text, matching how SaveToFile builds it
            // before encrypting.
            if (!Crypto.CompareHashes(md5_fileVerification, Crypto.GetMD5Hash(myFileText)))
            {
                AppendToOutput(Texts.sFirmUpFileCorrupt, false);
                return false;
            }


            LinesArray = myFileText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            // Header check: format name, format version "1.0", a version line, and an empty fourth
            // line.
            if ((LinesArray[0] != "D400 Firmware") || (LinesArray[1] != "1.0") || (!LinesArray[2].StartsWith("Firmware Version: ")) || (LinesArray[3] != ""))
            {
                AppendToOutput(Texts.sFirmUpFileNotValid, false);
                return false;
            }

            try
            {
                string version = LinesArray[2].Replace("Firmware Version: ", "");

                string theLine;
                for (int i = 4; i < LinesArray.Length - 1; i++)
                {
                    theLine = LinesArray[i];
                    if (theLine == "-")
                    {
                        firmwareToWriteRaw[i - 4] = null;
                    }
                    else
                    {
                        if (theLine.Length != 2048) // 0x800
                            throw new Exception();

                        firmwareToWriteRaw[i - 4] = new byte[0x400];//1024
                        for (int j = 0; j < 0x400; j++) //1024
                        {
                            // Each byte comes from two hex digits at offset j * 2; a non-hex pair
                            // throws and the file is rejected.
                            firmwareToWriteRaw[i - 4][j] = byte.Parse(theLine.Substring(j * 2, 2), System.Globalization.NumberStyles.HexNumber);
                        }
                    }
                }
                AppendToOutput(Texts.sFirmUpFirmFileLoaded + " (v" + version + ")", false);
            }
            catch
            {
                AppendToOutput(Texts.sFirmUpFileNotValid, false);
                return false;
            }

            return true; //OK
        }

        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            CurrentState = CurrentFirmwareUpdateState.WaitingForUpdateMode;
            // Reset so DeviceConnectedInUpdateMode recomputes the range from the loaded file.
            ThisFirmwareReadStart = -1;

            // If the device is already in update mode the erase can start now; otherwise the
            // device is told to reconnect in update mode and ConnectedInUpdateMode continues the
            // flow.
            if (CurrentDevice.IsInUpdateMode)
            {
                DeviceConnectedInUpdateMode();
            }
            else
            {
                PutDeviceInUpdateMode();
            }
        }

        private void DeviceConnectedInUpdateMode()
        {
            AppendToOutput(Texts.sFirmUpDevInUpdMode, false);

            // The range to erase, write and verify runs from the first to the last non-null bank
            // of the loaded file. With banks 13 to 87 filled it is 13 to 87; empty banks inside
            // the range are erased but not written.
            if (CurrentState == CurrentFirmwareUpdateState.WaitingForUpdateMode)
            {
                CurrentState = CurrentFirmwareUpdateState.WaitingForDelete;
                ThisFirmwareReadStart = -1;

                for (int i = 0; i < firmwareToWriteRaw.Length; i++)
                {
                    if (firmwareToWriteRaw[i] != null)
                    {
                        if (ThisFirmwareReadStart == -1)
                            ThisFirmwareReadStart = i;

                        ThisFirmwareReadEnd = i;
                    }
                }

                DeleteFirmwareStart();
            }
        }

        private void DisableUpdateModeAndReset()
        {
            AppendToOutput(Texts.sFirmUpReconnecting, false);

            // Asks the device to leave update mode; the reconnect then arrives through
            // CurrentDevice_ConnectionStateChanged.
            CurrentDevice.SendCommand(new Byte[] { 0x20, 0x07, 0x88 });
        }
        #endregion

        #region Firmware Writing
        /// <summary>
        /// Banks null on both sides are skipped. A bank present on only one side throws a
        /// NullReferenceException, and a bank shorter than 1024 bytes throws an index error; both
        /// are caught and count as a mismatch. Logs the result and returns true on a match.
        /// </summary>
        private bool CompareFirmwares(byte[][] dat1, byte[][] dat2)
        {
            bool failed = false;
            try
            {
                for (int i = 0; i < dat1.Length; i++)
                {
                    if (failed)
                        break;

                    if ((dat1[i] == null) && (dat2[i] == null))
                        continue;

                    for (int j = 0; j < 0x400; j++) //1024
                    {
                        if (dat1[i][j] != dat2[i][j])
                        {
                            failed = true;
                            break;
                        }
                    }
                }
            }
            catch { failed = true; } //a bank only on one side

            if (failed)
                AppendToOutput(Texts.sFirmUpCheckFailedTryAgain, false);
            else
                AppendToOutput(Texts.sFirmUpChechOk, false);

            return !failed;
        }

        private void WriteFirmwareStart()
        {
            AppendToOutput(Texts.sFirmUpWritingNew, false);
            // Starts one below the first bank, because WriteNextBank increments before writing.
            FirmwareWritePos = ThisFirmwareReadStart - 1;

            // A DispatcherTimer runs its ticks on the UI thread, so bank writes and the log output
            // stay on that thread.
            DispatcherTimer dt = new DispatcherTimer();
            dt.Tick += dt_Tick;
            dt.Interval = TimeSpan.FromMilliseconds(100);
            dt.Start();
        }

        /// <summary>
        /// The timer is stopped before each write and restarted only if a bank was written. Writes
        /// are therefore at least 100 ms apart and never overlap, and the timer stays stopped once
        /// writing ends.
        /// </summary>
        void dt_Tick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();

            if (WriteNextBank())
                (sender as DispatcherTimer).Start();
        }

        /// <summary>
        /// Advances FirmwareWritePos past null banks and writes the next non-null bank. Example
        /// with range 13 to 15 and bank 14 null: the position goes 12 → 13 (write), 14 skipped → 15
        /// (write), and on the next tick the position equals the end, so read-back starts.
        /// </summary>
        private bool WriteNextBank()
        {
            do
            {
                if (FirmwareWritePos == ThisFirmwareReadEnd)
                {
                    AppendToOutput(Texts.sFirmUpWritingFinished, false);

                    if (CurrentState == CurrentFirmwareUpdateState.WaitingForWrite)
                    {
                        CurrentState = CurrentFirmwareUpdateState.WaitingForRead;
                        ReadFirmwareStart();
                    }
                    return false;
                }

                FirmwareWritePos = FirmwareWritePos + 1;

            } while (firmwareToWriteRaw[FirmwareWritePos] == null);

            // A state change during writing, such as a disconnect setting None, stops the sequence
            // before the next bank goes out.
            if (CurrentState != CurrentFirmwareUpdateState.WaitingForWrite)
                return false;

            AppendToOutput("Writing Bank " + FirmwareWritePos.ToString(), true);
            CurrentDevice.WriteRawDataToDevice((byte)FirmwareWritePos, firmwareToWriteRaw[FirmwareWritePos]);

            return true;
        }

        private void DeleteFirmwareStart()
        {
            AppendToOutput(Texts.sFirmUpDeletingOld, false);
            // The command carries the first and last bank numbers as single bytes; the device
            // confirms the erase with the 0x39/0x99 message.
            CurrentDevice.SendCommand(new Byte[] { 0x20, 0x39, 0x37, (byte)ThisFirmwareReadStart, (byte)ThisFirmwareReadEnd });
        }

        private void ReadFirmwareStart()
        {
            AppendToOutput(Texts.sFirmUpCheckingFirm, false);
            // A fresh array makes sure the comparison sees only banks read in this pass.
            readFirmwareRaw = new byte[0x80][];
            // Only the first bank is requested here; CurrentDevice_SpecialBankRead requests the
            // rest.
            CurrentDevice.ReadBank((byte)ThisFirmwareReadStart);
        }
        #endregion

        #region FirmwareLoader
        private string VerschlFirmware(string txt)
        {
            AppendToOutput("Verschl firmware...", true);

            return Crypto.EncryptString(txt);
        }
        #endregion

        #region readFirmwareToFile
        /// <summary>
        /// Ends a read. Failures return the state to None. After a successful update read-back, the
        /// state passes through WaitingForCheck to the comparison, then to WaitingForNormalMode and
        /// a device reset on a match, or to None otherwise. Admin reads only log.
        /// </summary>
        void ReadFirmwareFinished(bool withError)
        {
            if (withError)
            {
                if (CurrentState == CurrentFirmwareUpdateState.WaitingForReadAdmin)
                    AppendToOutput("Reading firmware failed! In Update Mode only! Please try again.", false);
                else
                    AppendToOutput(Texts.sFirmUpCheckFailedTryAgain, false);

                CurrentState = CurrentFirmwareUpdateState.None;
            }
            else
            {

                if (CurrentState == CurrentFirmwareUpdateState.WaitingForReadAdmin)
                    AppendToOutput("Reading finished!", true);
                
                
                if (CurrentState == CurrentFirmwareUpdateState.WaitingForRead)
                {
                    CurrentState = CurrentFirmwareUpdateState.WaitingForCheck;

                    if (CompareFirmwares(readFirmwareRaw, firmwareToWriteRaw))
                    {
                        CurrentState = CurrentFirmwareUpdateState.WaitingForNormalMode;
                        DisableUpdateModeAndReset();
                    }
                    else
                    {
                        CurrentState = CurrentFirmwareUpdateState.None;
                    }
                }
            }
        }
        #endregion

        #region infoLabel
        /// <summary>
        /// Messages flagged isAdmin appear only in admin mode with the admin-messages box checked,
        /// and are prefixed "ADMIN: "; every line gets the current time and the box scrolls to the
        /// end.
        /// </summary>
        private void AppendToOutput(string txt, bool isAdmin = false)
        {
            if (isAdmin)
            {
                if (!MainWindow.AdminMode)
                    return;

                if (!ChkAdminMsgs.IsChecked.Value)
                    return;

                txt = "ADMIN: " + txt;
            }

            TxBOutput.AppendText(DateTime.Now.ToLongTimeString() + " " + txt + Environment.NewLine);
            TxBOutput.ScrollToEnd();
        }
        #endregion



        #region  DEBUG Buttons        
        private void BtnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before the state so the setter sees the new file status.
            if (LoadFirmwareFile())
            {
                FirmwareFileLoadedAndOK = true;
                CurrentState = CurrentFirmwareUpdateState.WaitingForUpdatePress;
            }
            else
            {
                FirmwareFileLoadedAndOK = false;
                CurrentState = CurrentFirmwareUpdateState.None;
            }        
        }

        /// <summary>
        /// Writes the last read banks in the format LoadFirmwareFile expects: the header, 128 bank
        /// lines of uppercase hex or "-", the MD5 hash of that plain text, the text encrypted, and
        /// the hash on the last line. Returns false if nothing was read, the dialog is cancelled or
        /// writing fails.
        /// </summary>
        private bool SaveToFile()
        {

            AppendToOutput("Saving...", true);

            string fileName;
            string fileContent = "";
            string fileContentWithoutHeader = "";
            bool isfirmwareFull = false;

            foreach (var theEntry in readFirmwareRaw)
            {
                if (theEntry != null)
                    isfirmwareFull = true;
            }
            if (!isfirmwareFull)
            {
                AppendToOutput("Read first, in Update Mode", true);
                return false;
            }

            for (int i = 0; i < readFirmwareRaw.Length; i++)
            {
                if (readFirmwareRaw[i] == null)
                {
                    fileContent += "-" + Environment.NewLine;
                }
                else
                {
                    for (int j = 0; j < 0x400; j++) //1024
                    {
                        fileContent += readFirmwareRaw[i][j].ToString("X2");
                    }

                    fileContent += Environment.NewLine;
                }
            }

            string cFirmVersion = "8.88";
            try
            {
                // The version comes from byte 6 of bank 13; if that bank was not read the access
                // throws and "8.88" is kept.
                cFirmVersion = readFirmwareRaw[FlashBankMainCodeStartNo][6].ToString().Insert(1, ".");
            }
            catch
            {
                ;
            }

            fileContentWithoutHeader += "D400 Firmware" + Environment.NewLine;
            fileContentWithoutHeader += "1.0" + Environment.NewLine;
            fileContentWithoutHeader += "Firmware Version: " + cFirmVersion + Environment.NewLine;
            fileContentWithoutHeader += Environment.NewLine;
            fileContentWithoutHeader += fileContent;
            var hash = Crypto.GetMD5Hash(fileContentWithoutHeader);

            fileContent = VerschlFirmware(fileContentWithoutHeader) + Environment.NewLine + hash;



            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = "D400 Firmware v" + cFirmVersion;
            dlg.DefaultExt = ".aFirm";
            dlg.Filter = "Zaldatia Presets (.aFirm)|*.aFirm";

            Nullable<bool> result = dlg.ShowDialog();
            if ((result == false)|| (result == null))
                return false;
            
            fileName = dlg.FileName;
            try
            {
                System.IO.File.WriteAllText(fileName, fileContent);
            }
            catch
            {
                AppendToOutput("Error writing to file...", true);
                return false;
            }
            
            return true;
        }
        
        private void BtnUpdateModeOff_Click(object sender, RoutedEventArgs e)
        {
            DisableUpdateModeAndReset();
        }

        private void BtnUpdateModeOn_Click(object sender, RoutedEventArgs e)
        {
            adminWantsUpdateMode = true;
            PutDeviceInUpdateMode();
        }

        private void BtnWrite_Click(object sender, RoutedEventArgs e)
        {
            CurrentState = CurrentFirmwareUpdateState.WaitingForWrite;
            WriteFirmwareStart();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (SaveToFile())
                AppendToOutput("Saved", true);
            else
                AppendToOutput("Error while Saving", true);
        }

        private void BtnRead_Click(object sender, RoutedEventArgs e)
        {
            CurrentState = CurrentFirmwareUpdateState.WaitingForReadAdmin;
            ThisFirmwareReadStart = FlashBankMainCodeStartNo;
            ThisFirmwareReadEnd = FlashBankMainCodeEndNo;
            AppendToOutput("Reading firmware...", true);
            ReadFirmwareStart();
        }


        /// <summary>
        /// Admin reads differ only in range: main code 13 to 87, main plus options 13 to 123,
        /// options only 88 to 123.
        /// </summary>
        private void BtnReadwO_Click(object sender, RoutedEventArgs e)
        {
            CurrentState = CurrentFirmwareUpdateState.WaitingForReadAdmin;
            ThisFirmwareReadStart = FlashBankMainCodeStartNo;
            ThisFirmwareReadEnd = FlashBankAllOptionsEndNo;
            AppendToOutput("Reading firmware with options...", true);
            ReadFirmwareStart();
        }

        private void BtnReadOo_Click(object sender, RoutedEventArgs e)
        {
            CurrentState = CurrentFirmwareUpdateState.WaitingForReadAdmin;
            ThisFirmwareReadStart = FlashBankAllOptiopnsStartNo;
            ThisFirmwareReadEnd = FlashBankAllOptionsEndNo;
            AppendToOutput("Reading options...", true);
            ReadFirmwareStart();
        }

        /// <summary>
        /// Admin erases set the range but not the state, so the erase confirmation is logged
        /// without starting a write.
        /// </summary>
        private void BtnDeleteOptions_Click(object sender, RoutedEventArgs e)
        {
            ThisFirmwareReadStart = FlashBankAllOptiopnsStartNo;
            ThisFirmwareReadEnd = FlashBankAllOptionsEndNo;
            DeleteFirmwareStart();
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            ThisFirmwareReadStart = FlashBankMainCodeStartNo;
            ThisFirmwareReadEnd = FlashBankMainCodeEndNo;
            DeleteFirmwareStart();
        }

        private void BtnEcho_Click(object sender, RoutedEventArgs e)
        {
            EchoCount = 0;
            TxBEchoCount.Text = "0/7";
            // Each version reply is counted in CurrentDevice_HIDMessageReceived.
            CurrentDevice.GetPICVersions();
        }

        private void PutDeviceInUpdateMode()
        {
            AppendToOutput(Texts.sFirmUpReconnectInUpdMode, false);

            // Marked before sending the command, so the device is treated as in update mode (e.g.
            // by Close) even before it reconnects.
            CurrentDevice.IsInUpdateMode = true;
            CurrentDevice.SendCommand(new Byte[] { 0x20, 0x06, 0x88 });
        }
        #endregion
    }
}
