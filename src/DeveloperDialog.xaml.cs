/*
 * Dialog page bound to the D400 passed to its constructor: the close button raises the base close
 * request, Close(forced) always returns true, and the display-init button sends a fixed three-byte
 * command to that device.
 */
using System.Windows;
using System.Windows.Controls;

namespace DradeTia
{
    /// <summary>
    /// Interaktionslogik für DeveloperDialog.xaml
    /// </summary>
    public partial class DeveloperDialog : DialogPage
    {
        private D400 CurrentDevice; // Parent

        public DeveloperDialog(D400 CurrentDevice)
        {
            InitializeComponent();
            this.CurrentDevice = CurrentDevice;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        public override bool Close(bool forced)
        {
            return true;
        }

        private void BtnDispInit_Click(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice.SendCommand(new byte[3] { 0x40, 0x01, 0x00 });
        }
    }
}
