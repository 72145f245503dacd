using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using UsbLibrary;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Windows.Interop;


namespace DradeTia
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        public static string[] startupArgs;
        public static bool AdminMode = false;

        public static ObservableCollection<Device> DeviceList = new ObservableCollection<Device>();
        public System.ComponentModel.ICollectionView DeviceListColl;

        IntPtr handle;
        DispatcherTimer dtRefreshDevices = new DispatcherTimer(DispatcherPriority.Background);

        public UsbHidPort usbDev = new UsbHidPort();
        DialogPage currentDialog = null;

        /// <summary>
        /// Creator of the Object 
        /// </summary>
        public MainWindow()
        {
            // Any other process with the same executable name counts as a running instance.
            // Shutdown only queues the exit, so the rest of the constructor still runs.
            if (System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1)   // Falls Exe bereits aktiv ist
            {
                MessageBox.Show("Already running!", "DradeTia");
                Application.Current.Shutdown();
                
            }

            InitializeComponent();

            Width = Properties.Settings.Default.Width;    
            Height = Properties.Settings.Default.Height;

            startupArgs = System.Environment.GetCommandLineArgs();
            foreach (string s in startupArgs) {
                // Every command-line argument is checked, including the executable path, and any
                // "-r" turns on AdminMode.
                if (s == "-r") {
                    AdminMode = true;
                }
            }
            
            GridSelectDevice.Visibility = Visibility.Visible;
            

            NoDeviceGrid.Visibility = Visibility.Visible;
            GridD400.Visibility = Visibility.Hidden;
            GridPopup.Visibility = Visibility.Hidden;

            DeviceListColl = CollectionViewSource.GetDefaultView(DeviceList);
            // The sort applies to the shared view, so devices added later also appear in name
            // order.
            DeviceListColl.SortDescriptions.Add(new System.ComponentModel.SortDescription("DeviceName", ListSortDirection.Ascending));
            DeviceListColl.Refresh();
            listBoxDevices.ItemsSource = DeviceListColl;
            

            usbDev.OnDeviceArrived += new System.EventHandler(usbDev_OnDeviceArrived);
            usbDev.OnDeviceRemoved += new System.EventHandler(usbDev_OnDeviceRemoved);
            dtRefreshDevices.Tick += new EventHandler(dtRefreshDevices_Tick);
            dtRefreshDevices.Interval = TimeSpan.FromSeconds(2);

            // Called directly so that only one of BtnMaximize and BtnMaximized is visible before
            // the first StateChanged event. The handler does not use its arguments.
            AspMainWin_StateChanged(null, null);


        }

        /// <summary>
        /// Called when the Window Source has been initialized
        /// </summary>
        /// <param name="e">Event Args</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Der Handle des Fensters für die Windows Message bereitstellen
            WindowInteropHelper helper = new WindowInteropHelper(this);
            IntPtr ptr = helper.Handle;
            // The window handle exists only from this point on. usbDev needs it to receive
            // device-change messages, which raise OnDeviceArrived and OnDeviceRemoved.
            usbDev.RegisterHandle(ptr);
        }

        /// <summary>
        /// Click Popup to exit it
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void GridPopup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
            // The white rectangle behind the dialog also uses this handler. A click on the dimmed
            // area or on that backing therefore asks for an unforced close, which the dialog may
            // refuse.
            ClosePopup(false);
           
        }

        /// <summary>
        /// Called to bring the Window to the Top
        /// </summary>
        public void BringToFront()
        {
            // Setting and clearing Topmost raises the window above others without leaving it
            // always on top.
            Topmost = true;
            Topmost = false;
        }

        /// <summary>
        /// Close the Popup Window
        /// </summary>
        void ClosePopup(bool forced)
        {
            if (currentDialog != null)
            {
                // The dialog can refuse an unforced close. In that case both the popup and
                // currentDialog stay as they are.
                if (!currentDialog.Close(forced))
                {
                    return;
                }
                FramePopup.Navigate(null);
                currentDialog = null;
            }
            GridPopup.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Open a Popup Window
        /// </summary>
        void ShowPopup()
        {
            GridPopup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Called when a Device has been removed
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void usbDev_OnDeviceRemoved(object sender, EventArgs e)
        {
            
            RefreshDevices();
        }

        /// <summary>
        /// Called when a Device has been arrived
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void usbDev_OnDeviceArrived(object sender, EventArgs e)
        {
            
            RefreshDevices();
        }
       
        /// <summary>
        /// Called when the Window has been loaded
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void AspMainWin_Loaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            
            handle = helper.Handle;
            
            HwndSource source = HwndSource.FromHwnd(handle);
            source.AddHook(new HwndSourceHook(WindowProc));
            
            

            RefreshDevices();
        }
      
        /// <summary>
        /// Windows Messageloop
        /// </summary>
        /// <param name="hwnd">Window Handle</param>
        /// <param name="msg">Message</param>
        /// <param name="wParam">Message Data</param>
        /// <param name="lParam">Message Data</param>
        /// <param name="handled">Message handled</param>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
                    // Every message is passed to usbDev, which picks out the device-change
                    // notifications. handled is never set and zero is returned, so WPF goes on to
                    // process each message normally.
                    usbDev.ParseMessages(msg, (int)wParam.ToInt64());
                    return IntPtr.Zero;
        }

        /// <summary>
        /// Called when the Timer interval has elapsed
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void dtRefreshDevices_Tick(object sender, EventArgs e)
        {
            
            RefreshDevices();            
        }
       
        /// <summary>
        /// Devices are matched by serial number and never removed from DeviceList. A unit that is
        /// unplugged stays listed with IsAttached false and an empty path, and the list template
        /// dims it. Because of this, NoDeviceGrid stays hidden once any unit has been seen in this
        /// session.
        /// </summary>
        private void RefreshDevices()
        {
            // Stopping here and starting again at the end restarts the 2-second interval. After an
            // arrival or removal event, the next poll is therefore a full interval later. The
            // timer is first started by the refresh in Loaded.
            dtRefreshDevices.Stop();
            // The cast requires GetDevicesInfo to return a List instance.
            List<HIDDeviceInfo> usbDevices = (List<HIDDeviceInfo>)HIDDeviceInfos.GetDevicesInfo(1240, 63885);
            
            foreach (var dev in usbDevices)
            {

                // If two attached units report the same serial, they share one entry, and that
                // entry keeps the path of the later one.
                if (DeviceList.Any(x => x.DeviceSerial == dev.SerialNumberString) == false)
                {
                   
                    D400 newDev = new D400();
                    newDev.DeviceVersion = "HID";
                    newDev.DeviceName = "D 400";
                    newDev.GotInfo = false;
                    newDev.ExtensionCount = "?";
                    newDev.IsAttached = true;
                    newDev.DeviceSerial = dev.SerialNumberString;
                    newDev.DevicePath = dev.DevicePath;

                   
                    DeviceList.Add(newDev);

                }
                else
                {
                    Device d = DeviceList.First(x => x.DeviceSerial == dev.SerialNumberString);
                    d.IsAttached = true;
                    d.DevicePath = dev.DevicePath;
                    
                   
                }
             
             }



            foreach (var dev in DeviceList)
            {
                bool found = false;

                if (usbDevices.Any(x => dev.DeviceSerial == x.SerialNumberString))
                {
                    found = true;
 
                }

                // Only the transition from attached to detached is handled, so an entry that is
                // already detached is left unchanged on later polls. An activated D400 is also
                // told that its connection was lost.
                if (found == false)
                {
                    if (dev.IsAttached)
                    {
                        dev.IsAttached = false;
                        dev.DevicePath = "";
                        if (dev.IsActivated)
                            if (dev is D400) { (dev as D400).connectionState = ConnectionState.ConnectionLost; (dev as D400).ConnectionStateRefresh(); }
                    }
                }
                
                
            }
            if (DeviceList.Count > 0)
            {
                NoDeviceGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                NoDeviceGrid.Visibility = Visibility.Visible;
            }
           
            
            dtRefreshDevices.Start();
        }

        /// <summary>
        /// Called when the Window is Closing
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void AspMainWin_Closing(object sender, CancelEventArgs e)
        {
            // Each Disable call has its own try block, so one failing device does not stop the
            // others from being disabled.
            foreach (var device in DeviceList)
            {
                try
                {
                    device.Disable();
                }
                catch { }
               
            }
            Properties.Settings.Default.Width = this.Width;
            Properties.Settings.Default.Height = this.Height;
            Properties.Settings.Default.Save();
          

            // FrameDevice is empty if no device page was ever opened. The resulting exception is
            // swallowed.
            try { (FrameDevice.Content as D400Page).Close(); } catch { }
            


            // This ends the process at once, so closing can never be cancelled and nothing runs
            // after this line.
            Environment.Exit(0);
        }
      
        /// <summary>
        /// Called when the Devices Button was chosen
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void BtnDevices_Click(object sender, RoutedEventArgs e)
        {
            Storyboard sb = (Storyboard)FindResource("SBStartScreenAppear");
            (sb.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0].Value = (0 - ActualWidth - 200);
            BeginStoryboard(sb);

            
            
            Storyboard sb2 = (Storyboard)FindResource("D400ScreenVanish");
            (sb2.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = (ActualWidth + 200);
            BeginStoryboard(sb2);

            listBoxDevices.SelectedItem = null;
        }
       
        /// <summary>
        /// Called when then Navigation starts
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void FrameDevice_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Only direct assignments to Content may navigate, so the journal can never bring back
            // an earlier device page.
            if (e.NavigationMode == NavigationMode.Back || e.NavigationMode == NavigationMode.Forward || e.NavigationMode == NavigationMode.Refresh)
            {
                e.Cancel = true;
                return;
            }
        }
       
        /// <summary>
        /// Called when the Button to Visit Zaldatia was clicked
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void BtnVisitZaldatiaDe_Click(object sender, RoutedEventArgs e)
        {
            try { System.Diagnostics.Process.Start("http://www.vendor.example"); } catch { }
        }
     
        /// <summary>
        /// Called when the Button to check for software updates has been clicked
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void BtnCheckForUpdates_Click(object sender, RoutedEventArgs e)
        {
            //check for update
            
            SoftwareUpdateDialog Dlg = new SoftwareUpdateDialog();
            ShowPopup(Dlg);
        }

        private void Dialog_RequestClose()
        {
            // This is an unforced close, so the dialog still gets to refuse it.
            ClosePopup(false);
        }
        
        /// <summary>
        /// Show a Popup Window
        /// </summary>
        void ShowPopup(DialogPage Dlg)
        {
            // Any dialog that is already open is closed with forced set before the new one takes
            // its place.
            ClosePopup(true);

            Dlg.RequestClose += new DialogPage.RequestCloseHandler(Dialog_RequestClose);
            currentDialog = Dlg;
            
            FramePopup.Content = Dlg;
            ShowPopup();
        }
      
        /// <summary>
        /// Called when the Help Button has been clicked
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void BtnSupport_Click(object sender, RoutedEventArgs e)
        {
            ShowHelpDialog();
        }
      
        /// <summary>
        /// Show the Help Dialog
        /// </summary>
        void ShowHelpDialog()
        {
            ShowPopup(new HelpDialog());
        }
       
        /// <summary>
        /// Called when the Window State has Changed
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void AspMainWin_StateChanged(object sender, EventArgs e)
        {
            // Exactly one of the two buttons is shown, depending on whether the window is
            // maximized.
            BtnMaximized.Visibility = (this.WindowState == System.Windows.WindowState.Maximized) ? Visibility.Visible : Visibility.Collapsed;
            BtnMaximize.Visibility = (this.WindowState == System.Windows.WindowState.Maximized) ? Visibility.Collapsed : Visibility.Visible;
        }
        
        /// <summary>
        /// Called when Minimize Button was clicked
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }
        
        /// <summary>
        /// Called when Maximize Button was clicked
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void BtnMaximize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Maximized;
        }
       
        /// <summary>
        /// Called when Close Button was clicked
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        
        /// <summary>
        /// Called when Maximized Button was clicked
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void BtnMaximized_Click(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Normal;
        }
        
        /// <summary>
        /// Called when a new Device from list was chosen
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void listBoxDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listBoxDevices.SelectedItem == null)
                return;

            // Setting the selection to null raises SelectionChanged again, and that call returns
            // at the null check above.
            if (!(listBoxDevices.SelectedItem is D400) || !(listBoxDevices.SelectedItem as D400).IsAttached)
            {
                listBoxDevices.SelectedItem = null;
                return;
            }
            GridD400.Visibility = Visibility.Visible;


            Storyboard sb2 = (Storyboard)FindResource("D400ScreenAppear");
            (sb2.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0].Value = (ActualWidth + 200);
            sb2.Begin();

            Storyboard sb = (Storyboard)FindResource("SBStartScreenVanish");
            (sb.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = (0 - ActualWidth - 200);
            sb.Begin();

            if (listBoxDevices.SelectedItem is D400)
            {

                // A new page is created on every selection, so it never carries state over from an
                // earlier unit.
                (FrameDevice.Content as D400Page)?.Close();
                FrameDevice.Content = new D400Page(listBoxDevices.SelectedItem as Device);
            }
            BringToFront();
        }
       
        /// <summary>
        /// Called when a New Device has been Chosen by Double Click
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void listBoxDevices_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }
       
        /// <summary>
        /// Called when Help Button was clicked
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void BtnHelp_Click(object sender, RoutedEventArgs e)
        {
            ShowHelpDialog();
        }
      
        /// <summary>
        /// Called when the Navigation is Done
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void FramePopup_Navigated(object sender, NavigationEventArgs e)
        {
            // Dropping the back entry keeps the popup frame from holding on to previous dialogs.
            FramePopup.NavigationService.RemoveBackEntry();
        }
      
        /// <summary>
        /// Called when the Mouse was Double Clicked 
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Args</param>
        private void TitleBarRectIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click on the title bar icon closes the window.
            if (e.ClickCount == 2)
            {
                Close();
            }
        }
    }

 

   
}
