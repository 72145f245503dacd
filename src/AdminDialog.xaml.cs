/*
 * Provides the handlers for an admin dialog that act directly on the D400 held in CurrentDevice.
 * Clicks and checkbox changes either set flags on that device or build short byte arrays for
 * SendCommand or SendMessageOverHID, and none of them read a reply. One RawMidi window is kept in
 * a field and cleared when it closes.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace DradeTia
{
   /// <summary>
   /// Interaction logic for AdminDialog.xaml
   /// </summary>
   public partial class AdminDialog : DialogPage
   {
      RawMidi RawMidiDlg;

      public D400 CurrentDevice { get; set; }

      public AdminDialog(Device curDev)
      {
         InitializeComponent();
         // The as cast yields null when curDev is not a D400, so callers must pass one, because
         // every handler below dereferences CurrentDevice.
         CurrentDevice = curDev as D400;
      }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        private void BtnRename_Click(object sender, RoutedEventArgs e)
        {
            // Only entries 0 to 3, 6, 8 and 11 are renamed, so lsPresets needs at least 12
            // entries, and the rest keep their names. All names are set in memory first and then
            // sent in one call.
            CurrentDevice.lsPresets[0].SetName("Cubase");
            CurrentDevice.lsPresets[1].SetName("Cakewalk");
            CurrentDevice.lsPresets[2].SetName("ProTools");
            CurrentDevice.lsPresets[3].SetName("Audiacity");
            CurrentDevice.lsPresets[6].SetName("ebbes");
            CurrentDevice.lsPresets[8].SetName("Sonar");
            CurrentDevice.lsPresets[11].SetName("Traktor");
            CurrentDevice.SavePresetNamesToDevice();
        }

        private void ChkDisableAppMidiOutput_Checked(object sender, RoutedEventArgs e)
        {
            CurrentDevice.MidiAppOutputDisabled = true;
        }

        private void ChkDisableAppMidiOutput_Unchecked(object sender, RoutedEventArgs e)
        {
            CurrentDevice.MidiAppOutputDisabled = false;
        }

        private void ChkDisableDeviceMidiInputOutput_Unchecked(object sender, RoutedEventArgs e)
        {
            // The unchecked handler sets MidiAppOutputDisabled before sending second byte 0x00.
            // The checked handler sends 0x01 first and clears the flag after.
            CurrentDevice.MidiAppOutputDisabled = true;
            byte[] command = { 0x2F, 0x00 };
            CurrentDevice.SendCommand( command);
        }

        private void ChkDisableDeviceMidiInputOutput_Checked(object sender, RoutedEventArgs e)
        {
            byte[] command = { 0x2f, 0x01 };
            CurrentDevice.SendCommand(command);
            CurrentDevice.MidiAppOutputDisabled = false;
        }

        private void ChkDisableAppHIDOutput_Checked(object sender, RoutedEventArgs e)
        {
            // disconnectCount moves with the HID flag: it is 100000 while app HID output is
            // disabled and 6 once it is enabled again.
            CurrentDevice.disconnectCount = 100000;
            CurrentDevice.HIDAppOutputDisabled = true;
        }

        private void ChkDisableAppHIDOutput_Unchecked(object sender, RoutedEventArgs e)
        {
            CurrentDevice.disconnectCount = 6;
            CurrentDevice.HIDAppOutputDisabled = false;
        }

        private void BtnFactory_Click(object sender, RoutedEventArgs e)
        {
            // This only shows a message and sends nothing to the device.
            MessageBox.Show("Aaaaaaaaaaaaaaaaah. Are you blind!?!?!?! Don't do that! ... but that's why this function was removed.");
        }

        private void ShowRawDialog()
        {
            // An open window is reused. After it closes, RawMidiDlg_Closed has nulled the field,
            // so the next call builds a new one.
            if (RawMidiDlg == null)
            {
                RawMidiDlg = new RawMidi(CurrentDevice);
            }
            RawMidiDlg.Closed += RawMidiDlg_Closed;
            RawMidiDlg.Show();
        }

        void RawMidiDlg_Closed(object sender, EventArgs e)
        {
            RawMidiDlg = null;
        }

        private void BtnRawMidi_Click(object sender, RoutedEventArgs e) { ShowRawDialog(); }

        private void BtnSetSerialT_Click(object sender, RoutedEventArgs e)
        {
            // ASCII encoding gives one byte per character and replaces non-ASCII characters with
            // '?', so 12 characters give 12 bytes.
            byte[] ser = Encoding.ASCII.GetBytes(TxBSerialTransport.Text);
            WriteSerial(true, ser);
        }
        private void WriteSerial(bool isTransport, byte[] serial)
        {
            // The layout is three fixed header bytes, then a selector at index 3 (1 for transport,
            // 2 for fader), then the serial bytes. A 12-character serial gives a 16-byte message.
            byte[] msg = new byte[serial.Length + 4];
            msg[0] = 0x10;
            msg[1] = 0x2a;
            msg[2] = 0x3b;
            if (isTransport)
                msg[3] = 1;
            else
                msg[3] = 2;
            for (int i = 0; i < serial.Length; i++)
            {
                msg[i+4] = serial[i];
            }
            CurrentDevice.SendMessageOverHID(new ComMessage() { Data = msg });
        }
        private void BtnSetSerialFader_Click(object sender, RoutedEventArgs e)
        {
            byte[] ser = Encoding.ASCII.GetBytes(TxBSerialFader.Text);
            WriteSerial(false, ser);
        }

        private void TxBSerialTransport_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox t = sender as TextBox;

            // The button field can still be null if TextChanged fires while the XAML is loading.
            // The button is enabled only at exactly 12 characters.
            if (BtnSetSerialT != null)
            {
                BtnSetSerialT.IsEnabled = t.Text.Length == 12;
            }
        }

        private void TxBSerialFader_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox t = sender as TextBox;

            if (BtnSetSerialFader != null)
            {
                BtnSetSerialFader.IsEnabled = t.Text.Length == 12;
            }
        }

        private void BtnGetVersions_Click(object sender, RoutedEventArgs e)
        {
            CurrentDevice.GetPICVersions();
        }

        private void BtnResetFaderForSell_Click(object sender, RoutedEventArgs e)
        {
            byte[] msg = { 0x3b, 0x05 };
            CurrentDevice.SendCommand( msg);
        }
   }
}
