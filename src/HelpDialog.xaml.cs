/*
 * Shows a help page whose buttons open the vendor website and contact page, and the Manuals folder
 * next to the application. Any exception from launching a page or folder is caught and ignored, so
 * a failed launch shows nothing, and Close always allows closing.
 */
using DradeTia.Resources;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;

namespace DradeTia
{
    /// <summary>
    /// Interaktionslogik für HelpDialog.xaml
    /// </summary>
    public partial class HelpDialog : DialogPage
    {
        public HelpDialog()
        {
            InitializeComponent();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        public override bool Close(bool forced)
        {
            return true;
        }

        private void BtnVisitZaldatiaDe_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.vendor.example");
            }
            catch
            {
            }
        }


        private void BtnContactUs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.vendor.example/contact");
            }
            catch
            {
            }
        }

        private void BtnManual_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
                // The folder is looked up beside the entry assembly, so it depends on where the
                // application is installed.
                string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + Path.DirectorySeparatorChar + "Manuals";
                if (Directory.Exists(path))
                {
                    // The path is quoted so Explorer receives folder paths with spaces as one
                    // argument.
                    Process.Start("explorer.exe", "\"" + path + "\"");
                }
                else
                {
                    // A missing folder is reported with a message box instead of starting
                    // Explorer.
                    MessageBox.Show(Texts.sManualsNotFound, "", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch
            {
            }
        }
    }
}
