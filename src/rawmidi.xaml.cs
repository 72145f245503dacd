/*
 * Logs every message the device reports through its HID event and every message it sends, in a
 * grid sorted by time stamp. Messages go into the ObservableCollection ls, and the grid is bound
 * to lsColl, its default view, which filters them through LsFilter and the checkboxes; each
 * checkbox or filter-text change therefore only calls Refresh. A count label tracks selected,
 * visible and total entries. The grid auto-scrolls to new entries while the scroll checkbox is
 * set; the user turns it off by scrolling up and back on by scrolling to the bottom. Closing the
 * window detaches it from the device's events.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace DradeTia
{
    public partial class RawMidi : Window
    {
        private D400 CurrentDevice;
        /// <summary>
        /// Holds every logged message; it changes only through AddNewItem on the window's
        /// dispatcher thread or when BtnClear empties it.
        /// </summary>
        private ObservableCollection<ComMessage> ls = 
            new  ObservableCollection<ComMessage>();
        public  ICollectionView lsColl;
        /// <summary>
        /// The grid's inner ScrollViewer, found once the grid has loaded; it stays null if the
        /// template has no Decorator with a ScrollViewer child, and auto-scroll is then skipped.
        /// </summary>
        private ScrollViewer gridScroll;
        private string TxBFilterText = "";
        /// <summary>
        /// Number of selected grid rows; zero drops the selection part from the count label.
        /// </summary>
        private int currentlySelectedItemsCnt = 0;

        private delegate void DelegateInvokeDmy();

        public RawMidi(D400 CurrentDevice)
        {
            // The view is set up before InitializeComponent, then refreshed once the controls
            // exist so that LsFilter can read their checkboxes.
            lsColl = CollectionViewSource.GetDefaultView(ls);
            lsColl.Filter = LsFilter;
            lsColl.SortDescriptions.Add(new System.ComponentModel.SortDescription("TimeStamp", System.ComponentModel.ListSortDirection.Ascending));

            InitializeComponent();
            TxBFilter.Text = "";
            lsColl.Refresh();

            // The count label follows ls itself, so it updates on each add and on Clear.
            ls.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(lsColl_CollectionChanged);

            DataGMessages.ItemsSource = lsColl;

            this.CurrentDevice = CurrentDevice;
            CurrentDevice.HIDMessageReceived += CurrentDevice_MessageReceived;
            CurrentDevice.MessageSent += CurrentDevice_MessageSent;
        }

        void CurrentDevice_MessageReceived(ComMessage Message)
        {
            this.AddNewItem(Message);
        }

        void lsColl_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateCntLabel();
        }

        private void UpdateCntLabel()
        {
            // Shows visible / total, for example "10 / 25" when the filter leaves 10 of 25
            // messages; with 3 rows selected it becomes "3 / 10 / 25".
            TxBEntriesCnt.Text = DataGMessages.Items.Count.ToString() + " / " 
                                + ls.Count.ToString();

            if (this.currentlySelectedItemsCnt != 0)
            {
                TxBEntriesCnt.Text = currentlySelectedItemsCnt.ToString() + " / "
                                   + DataGMessages.Items.Count.ToString() + " / "
                                   + ls.Count.ToString();
            }
        }

        public bool LsFilter(object o)
        {
            // Messages whose Data is not exactly 5 bytes are hidden while the SysEx box is
            // cleared. A MIDI message is hidden while the box of its type is cleared; other
            // 5-byte messages always pass.
            if((o as ComMessage).Data.Length != 5)
            {
                if(ChkSysEx.IsChecked.Value == false)
                    return false;
            }

            // A message of another length that passed the SysEx check still goes through the type
            // checks below.
            MidiMessage midiMsg = (o as ComMessage).MidiMsg;
            if (midiMsg != null)
            {
                switch (midiMsg.Type)
                {
                    case MidiMessageType.NoteOn:
                        return ChkNoteOn.IsChecked.Value;
                    case MidiMessageType.NoteOff:
                        return ChkNoteOff.IsChecked.Value;
                    case MidiMessageType.Controller:
                        return ChkController.IsChecked.Value;
                    case MidiMessageType.PitchBend:
                        return ChkPitchBend.IsChecked.Value;
                }
            }

            return true;
        }

        void CurrentDevice_MessageSent(ComMessage msg)
        {
            this.AddNewItem(msg);
        }

        private void RawMidiWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Detaching stops the device from adding messages to the list of this closed window.
            CurrentDevice.HIDMessageReceived -= CurrentDevice_MessageReceived;
            CurrentDevice.MessageSent -= CurrentDevice_MessageSent;
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            ls.Clear();
        }

        private void ChkIsChanged(object sender, RoutedEventArgs e)
        {
            lsColl.Refresh();
        }

        private void AddNewItem(ComMessage cMsg)
        {
            // Dispatcher.Invoke runs the add on the window's thread and blocks the caller until it
            // is done, so ls and the bound grid change only on that thread, whichever thread
            // raised the device event.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                   new DelegateInvokeDmy(
                                   delegate()
                                   {
                                       ls.Add(cMsg);

                                       // Scrolls to the end only while auto-scroll is checked and
                                       // the grid's ScrollViewer was found.
                                       if (ChkScroll.IsChecked.Value && gridScroll != null)
                                       {
                                           gridScroll.ScrollToEnd();
                                       }
                                   }));
        }

        private void TxBFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            lsColl.Refresh();
        }

        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
        }

        private void DataGMessages_Loaded(object sender, RoutedEventArgs e)
        {
            // Relies on the DataGrid template's first visual child being a Decorator that wraps
            // the ScrollViewer.
            Decorator border = VisualTreeHelper.GetChild(DataGMessages, 0) as Decorator;

            if (border != null)
            {
                gridScroll = border.Child as ScrollViewer;
                if (gridScroll != null)
                {
                    gridScroll.ScrollChanged += new ScrollChangedEventHandler(scroll_ScrollChanged);
                }
            }
        }

        void scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Any upward scroll turns auto-scroll off; a downward or zero change turns it back on
            // only when VerticalOffset has reached ScrollableHeight, that is, when the view is at
            // the bottom.
            if (e.VerticalChange < 0)
            {
                ChkScroll.IsChecked = false;
            }
            else
            {
                if (ChkScroll.IsChecked.Value == false)
                    ChkScroll.IsChecked =
                        (sender as ScrollViewer).ScrollableHeight
                        == (sender as ScrollViewer).VerticalOffset;
            }
        }

        private void ChkFilterMsg_Checked(object sender, RoutedEventArgs e)
        {
            lsColl.Refresh();
        }

        private void ChkFilterMsg_Unchecked(object sender, RoutedEventArgs e)
        {
            lsColl.Refresh();
        }

        private void DataGMessages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Any exception while reading the selection, such as a sender that is not a
                // DataGrid, resets the count to zero.
                this.currentlySelectedItemsCnt = (sender as DataGrid).SelectedItems.Count;
            }
            catch
            {
                this.currentlySelectedItemsCnt = 0;
            }

            this.UpdateCntLabel();
        }
    }
}
