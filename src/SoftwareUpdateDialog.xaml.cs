/*
 * Checks a web endpoint for a newer release and shows the result in the dialog. The constructor
 * starts an asynchronous download and then reads the running assembly's version. The completion
 * handler parses the reply's NewestVersion and UpdateLink lines, compares the version, and sets
 * the status text and buttons. Try Again repeats the whole check.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using DradeTia.Resources;

namespace DradeTia
{
    /// <summary>
    /// Interaction logic for SoftwareUpdateDialog.xaml
    /// </summary>
    public partial class SoftwareUpdateDialog : DialogPage
    {
        /// <summary>
        /// Starts at 1000, so until GetCurrentVersion replaces it, only a server value above 1000
        /// counts as newer.
        /// </summary>
        private double currentVersionDouble = 1000;

        /// <summary>
        /// Cleared at the start of each check, so a link from an earlier reply cannot enable
        /// Update.
        /// </summary>
        private string updateLink = "";

        public SoftwareUpdateDialog()
        {
            InitializeComponent();

            ResetUI();

            //check if there is a newer version out
            CheckForNewVerion();

            //get the version of the currently installed sw
            GetCurrentVersion();
        }

        /// <summary>
        /// Used before each check and after a failed download, so Update is enabled only by a reply
        /// reporting a newer version with a link.
        /// </summary>
        private void ResetUI()
        {
            PrBStatus.Visibility = Visibility.Hidden;
            BtnTryAgain.Visibility = Visibility.Hidden;
            TxtNoInternet.Visibility = Visibility.Hidden;
            TxtStatus.Visibility = Visibility.Hidden;

            BtnUpdate.IsEnabled = false;
        }

        private void GetCurrentVersion()
        {
            Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // Puts the minor part after the decimal point, e.g. 2.3 gives 2 + 3/10.0 = 2.3, to
            // compare with the parsed server value.
            currentVersionDouble = v.Major + v.Minor / 10.0;

            TxtCurrentVersion.Text = Texts.sCurrentVersion + ": " + v.Major.ToString() + "." + v.Minor.ToString();
        }

        private void CheckForNewVerion()
        {
            ResetUI();

            updateLink = "";

            TxtStatus.Text = Texts.sSoftwareUpdateDlgChecking;
            TxtStatus.Visibility = Visibility.Visible;
            PrBStatus.Visibility = Visibility.Visible;

            var webClient = new DradeTia.WebDownload();

            webClient.Timeout = 7000;

            webClient.DownloadStringCompleted += webClient_DownloadStringCompleted;
            // Returns at once, and the result arrives in webClient_DownloadStringCompleted; each
            // check uses a new client with a 7000 ms timeout.
            webClient.DownloadStringAsync(new Uri("https://updates.example/update.php"));
        }

        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
            {
                ResetUI();
                TxtNoInternet.Visibility = Visibility.Visible;
                BtnTryAgain.Visibility = Visibility.Visible;
                return;
            }

            // Lines must be split by the platform newline sequence, and empty lines are dropped.
            string[] lines = e.Result.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            bool newVersionAvail = false;
            bool dataReceived = false;

            foreach (string line in lines)
            {
                if (line.StartsWith("NewestVersion:", StringComparison.InvariantCultureIgnoreCase))
                {
                    try
                    {
                        double newVersion = Convert.ToDouble(line.Replace("NewestVersion:", "").Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

                        if (currentVersionDouble < newVersion)
                            newVersionAvail = true;

                        dataReceived = true;
                    }
                    catch { }
                }
                else if (line.StartsWith("UpdateLink:", StringComparison.InvariantCultureIgnoreCase))
                {
                    updateLink = line.Replace("UpdateLink:", "");
                }
            }

            if (newVersionAvail)
            {
                TxtStatus.Text = Texts.sSoftwareUpdateDlgNewVersionAvail;
                if (!String.IsNullOrWhiteSpace(updateLink))
                {
                    BtnUpdate.IsEnabled = true;
                }
            }
            else
            {
                // Without a parsable version line the reply is unusable, so a try-later message is
                // shown.
                if (dataReceived)
                {
                    TxtStatus.Text = Texts.sSoftwareUpdateDlgAlreadyNewest;
                }
                else
                {
                    TxtStatus.Text = Texts.sSoftwareUpdateDlgErrorLater;
                }
            }

            PrBStatus.Visibility = Visibility.Hidden;
            BtnTryAgain.Visibility = Visibility.Visible;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        private void BtnTryAgain_Click(object sender, RoutedEventArgs e)
        {
            CheckForNewVerion();
        }

        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrWhiteSpace(updateLink))
            {
                Uri updateUri;
                // Only an absolute http or https address is opened.
                if (!Uri.TryCreate(updateLink, UriKind.Absolute, out updateUri)
                    || (updateUri.Scheme != Uri.UriSchemeHttp && updateUri.Scheme != Uri.UriSchemeHttps))
                    return;

                try
                {
                    // Any exception from starting the default handler is swallowed.
                    System.Diagnostics.Process.Start(updateUri.AbsoluteUri);
                }
                catch
                {

                }
                
            }
        }
    }
}
