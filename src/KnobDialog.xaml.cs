/*
 * Edits the key, knob and LED assignments of the device's current preset bank in a WPF dialog
 * page. The constructor subscribes to the device's BankRead event and requests the bank.
 * CurrentDevice_BankRead then turns the returned byte array into KeyElement rows through
 * CreateListFromRawdata, keeps the array in rawBankData and enables the controls. Edits land on
 * the KeyElement objects bound to the list view. UpdateRawData rebuilds a copy of the bank bytes
 * from them, and UpdateAndCheckIfAnythingChanged compares that copy with rawBankData to decide
 * whether Save writes to the device or Close asks the user. Combo box handlers grey out values
 * already in use and flag duplicate LED assignments, and the search box filters the grouped view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DradeTia.Resources;
using System.Media;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DradeTia
{
    /// <summary>
    /// Interaktionslogik für KnobDialog.xaml
    /// </summary>
    public partial class KnobDialog : DialogPage
    {
        /// <summary>
        /// Stays true unless the dialog is closed through the Save button; while it is true, Close
        /// asks whether unsaved changes should be written.
        /// </summary>
        private bool IsDiscardClose = true;
        /// <summary>
        /// Device whose current preset bank is read and written; it is set once in the constructor.
        /// </summary>
        private D400 CurrentDevice;
        /// <summary>
        /// Lower-cased search text used by LsFilter; it only filters once it holds at least two
        /// non-whitespace characters.
        /// </summary>
        private string searchTxt = "";
        /// <summary>
        /// Bank image last received from the device, or the last rebuilt copy once
        /// UpdateAndCheckIfAnythingChanged found a difference. It stays null until the first
        /// successful BankRead, and while it is null every change check returns false.
        /// </summary>
        private byte[] rawBankData;

        /// <summary>
        /// Fill byte for the three LED lookup tables in UpdateRawData; a table slot that no row
        /// claims keeps this value.
        /// </summary>
        private const byte NotAvailable = 255;

        /// <summary>
        /// Rows bound to the list view, one per key or knob function. They are rebuilt on every
        /// successful bank read and cleared on Close.
        /// </summary>
        public ObservableCollection<KeyElement> lsKeys { get; set; }
        /// <summary>
        /// Default collection view over lsKeys. It carries the grouping by GroupeName and the
        /// LsFilter predicate, and it needs Refresh after searchTxt changes.
        /// </summary>
        private ICollectionView lsKeysView;

        /// <summary>
        /// White at alpha 80 of 255, used to mark combo entries that are already taken. It is
        /// compared by reference with colWhite in the drop-down handlers.
        /// </summary>
        private SolidColorBrush colGreyedOut = new SolidColorBrush(Color.FromArgb(80, 255, 255, 255));
        private SolidColorBrush colWhite = new SolidColorBrush(Colors.White);
        /// <summary>
        /// Shared by all instances: it is filled once by the first constructor call and copied into
        /// each Mackie combo box.
        /// </summary>
        public static List<MackieKey> lsMackieKeys { get; set; }

        /// <summary>
        /// Gate for ComboBox_SelectionChanged. It stays false, and the duplicate check is skipped,
        /// until a selection change arrives from the row whose InternalID is 0x23.
        /// </summary>
        private bool cobActivated = false;

        /// <summary>
        /// Records whether the last duplicate check flagged any row, so the next check knows it
        /// must clear the old HasError marks first.
        /// </summary>
        private bool hadError = false;

        /// <summary>
        /// Display mode index that UpdateRawData writes to byte 28 of the bank. It is taken from
        /// the device on read and from CoBDisplayMode when the user changes the mode.
        /// </summary>
        private byte newValPos28 = 0;

        /// <summary>
        /// Builds the empty key collection and the shared Mackie list before InitializeComponent,
        /// then wires the grouped, filtered view to LsBKnobs and requests the bank. The BankRead
        /// handler is attached before ReadBank is called so that the reply to this request reaches
        /// CurrentDevice_BankRead. The rows are only filled once that reply comes in.
        /// </summary>
        public KnobDialog(D400 CurrentDevice)
        {
            lsKeys = new ObservableCollection<KeyElement>();

            // Only the first dialog instance builds the static list; later instances reuse it as
            // it is.
            if (lsMackieKeys == null)
            {
                lsMackieKeys = new List<MackieKey>();
                CreateMackieKeyList();
            }

            // InitializeComponent creates the named controls used below, such as
            // TxtLEDDuplicateError and LsBKnobs.
            InitializeComponent();
                       
            // The duplicate-LED warning starts hidden; ComboBox_SelectionChanged later switches it
            // between Visible and Collapsed.
            TxtLEDDuplicateError.Visibility = Visibility.Hidden;
             
            this.CurrentDevice = CurrentDevice;

            lsKeysView = CollectionViewSource.GetDefaultView(lsKeys);
            // Rows are grouped by their GroupeName property, and groups appear in the order in
            // which their first row was added.
            lsKeysView.GroupDescriptions.Add(new PropertyGroupDescription("GroupeName"));
            // LsFilter is evaluated for each row whenever the view is refreshed and when rows are
            // added.
            lsKeysView.Filter = new Predicate<object>(LsFilter);

            LsBKnobs.ItemsSource = lsKeysView;

            CurrentDevice.BankRead += CurrentDevice_BankRead;
            // The preset ID is cast to DataBankID. The same ID is later used to filter incoming
            // BankRead events and to write the bank back.
            CurrentDevice.ReadBank((DataBankID)CurrentDevice.CurrentPreset.ID); 
        }

        #region Midi & Mackie Keys list creation

        /// <summary>
        /// Fills the static list offered in every Mackie combo box, in display order. Entries
        /// without CorrespondingMidiMessageType keep the MackieKey default, while the later groups
        /// set Controller explicitly. The same code can therefore appear twice, for example 0x10 as
        /// Mute 1 and as V-Pot 1, and only the code together with the message type tells such
        /// entries apart.
        /// </summary>
        private void CreateMackieKeyList()
        {
            // The two leading entries use codes 0x80 and 0x81, above the 0x00 to 0x7F range used
            // by every other entry.
            lsMackieKeys.Add(new MackieKey { DisplayName = "-", CorrespondingMidiCode = 0x80 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "?", CorrespondingMidiCode = 0x81 });

            lsMackieKeys.Add(new MackieKey { DisplayName = "FADER BANKS: BANK Left", CorrespondingMidiCode = 0x2E });
            lsMackieKeys.Add(new MackieKey { DisplayName = "FADER BANKS: BANK Right", CorrespondingMidiCode = 0x2F });
            lsMackieKeys.Add(new MackieKey { DisplayName = "FADER BANKS: CHANNEL Left", CorrespondingMidiCode = 0x30 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "FADER BANKS: CHANNEL Right", CorrespondingMidiCode = 0x31 });

            lsMackieKeys.Add(new MackieKey { DisplayName = "FLIP", CorrespondingMidiCode = 0x32 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "GLOBAL VIEW", CorrespondingMidiCode = 0x33 });

            lsMackieKeys.Add(new MackieKey { DisplayName = "F1", CorrespondingMidiCode = 0x36 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "F2", CorrespondingMidiCode = 0x37 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "F3", CorrespondingMidiCode = 0x38 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "F4", CorrespondingMidiCode = 0x39 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "F5", CorrespondingMidiCode = 0x3A });
            lsMackieKeys.Add(new MackieKey { DisplayName = "F6", CorrespondingMidiCode = 0x3B });
            lsMackieKeys.Add(new MackieKey { DisplayName = "F7", CorrespondingMidiCode = 0x3C });
            lsMackieKeys.Add(new MackieKey { DisplayName = "F8", CorrespondingMidiCode = 0x3D });

            lsMackieKeys.Add(new MackieKey { DisplayName = "GLOBAL VIEW: MIDI TRACKS", CorrespondingMidiCode = 0x3E });
            lsMackieKeys.Add(new MackieKey { DisplayName = "GLOBAL VIEW: INPUTS", CorrespondingMidiCode = 0x3F });
            lsMackieKeys.Add(new MackieKey { DisplayName = "GLOBAL VIEW: AUDIO TRACKS", CorrespondingMidiCode = 0x40 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "GLOBAL VIEW: AUDIO INSTRUMENT", CorrespondingMidiCode = 0x41 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "GLOBAL VIEW: AUX", CorrespondingMidiCode = 0x42 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "GLOBAL VIEW: BUSSES", CorrespondingMidiCode = 0x43 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "GLOBAL VIEW: OUTPUTS", CorrespondingMidiCode = 0x44 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "GLOBAL VIEW: USER", CorrespondingMidiCode = 0x45 });

            lsMackieKeys.Add(new MackieKey { DisplayName = "SHIFT", CorrespondingMidiCode = 0x46 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "OPTION", CorrespondingMidiCode = 0x47 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "CONTROL", CorrespondingMidiCode = 0x48 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "CMD/ALT", CorrespondingMidiCode = 0x49 });

            lsMackieKeys.Add(new MackieKey { DisplayName = "AUTOMATION: READ/OFF", CorrespondingMidiCode = 0x4A });
            lsMackieKeys.Add(new MackieKey { DisplayName = "AUTOMATION: WRITE", CorrespondingMidiCode = 0x4B });
            lsMackieKeys.Add(new MackieKey { DisplayName = "AUTOMATION: TRIM", CorrespondingMidiCode = 0x4C });
            lsMackieKeys.Add(new MackieKey { DisplayName = "AUTOMATION: TOUCH", CorrespondingMidiCode = 0x4D });
            lsMackieKeys.Add(new MackieKey { DisplayName = "AUTOMATION: LATCH", CorrespondingMidiCode = 0x4E });

            lsMackieKeys.Add(new MackieKey { DisplayName = "GROUP", CorrespondingMidiCode = 0x4f });

            lsMackieKeys.Add(new MackieKey { DisplayName = "UTILITIES: SAVE", CorrespondingMidiCode = 0x50 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "UTILITIES: UNDO", CorrespondingMidiCode = 0x51 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "UTILITIES: CANCEL", CorrespondingMidiCode = 0x52 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "UTILITIES: ENTER", CorrespondingMidiCode = 0x53 });

            lsMackieKeys.Add(new MackieKey { DisplayName = "MARKER", CorrespondingMidiCode = 0x54 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "NUDGE", CorrespondingMidiCode = 0x55 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "CYCLE", CorrespondingMidiCode = 0x56 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "DROP", CorrespondingMidiCode = 0x57 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "REPLACE", CorrespondingMidiCode = 0x58 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "CLICK", CorrespondingMidiCode = 0x59 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "SOLO", CorrespondingMidiCode = 0x5A });

            lsMackieKeys.Add(new MackieKey { DisplayName = "REWIND", CorrespondingMidiCode = 0x5B });
            lsMackieKeys.Add(new MackieKey { DisplayName = "FAST FWD", CorrespondingMidiCode = 0x5C });
            lsMackieKeys.Add(new MackieKey { DisplayName = "STOP", CorrespondingMidiCode = 0x5D });
            lsMackieKeys.Add(new MackieKey { DisplayName = "PLAY", CorrespondingMidiCode = 0x5E });
            lsMackieKeys.Add(new MackieKey { DisplayName = "RECORD", CorrespondingMidiCode = 0x5F });

            lsMackieKeys.Add(new MackieKey { DisplayName = "Cursor Up", CorrespondingMidiCode = 0x60 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Cursor Down", CorrespondingMidiCode = 0x61 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Cursor Left", CorrespondingMidiCode = 0x62 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Cursor Right", CorrespondingMidiCode = 0x63 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Zoom", CorrespondingMidiCode = 0x64 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Scrub", CorrespondingMidiCode = 0x65 });

            lsMackieKeys.Add(new MackieKey { DisplayName = "User Switch A", CorrespondingMidiCode = 0x66 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "User Switch B", CorrespondingMidiCode = 0x67 });

            // CC

            lsMackieKeys.Add(new MackieKey { DisplayName = "External Controller", CorrespondingMidiCode = 0x2e, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            // Controller entries reuse codes that note entries above already carry; 0x3c here is
            // also the note code of F7.
            lsMackieKeys.Add(new MackieKey { DisplayName = "Jog Wheel", CorrespondingMidiCode = 0x3c, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });

            // Solo
            lsMackieKeys.Add(new MackieKey { DisplayName = "Solo 1", CorrespondingMidiCode = 0x08 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Solo 2", CorrespondingMidiCode = 0x09 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Solo 3", CorrespondingMidiCode = 0x0a });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Solo 4", CorrespondingMidiCode = 0x0b });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Solo 5", CorrespondingMidiCode = 0x0c });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Solo 6", CorrespondingMidiCode = 0x0d });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Solo 7", CorrespondingMidiCode = 0x0e });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Solo 8", CorrespondingMidiCode = 0x0f });
            // Record Rdy
            lsMackieKeys.Add(new MackieKey { DisplayName = "Record 1", CorrespondingMidiCode = 0x00 });
            // Record codes 0x00 to 0x07 lie below the Solo codes 0x08 to 0x0F, so list order does
            // not follow code order.
            lsMackieKeys.Add(new MackieKey { DisplayName = "Record 2", CorrespondingMidiCode = 0x01 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Record 3", CorrespondingMidiCode = 0x02 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Record 4", CorrespondingMidiCode = 0x03 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Record 5", CorrespondingMidiCode = 0x04 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Record 6", CorrespondingMidiCode = 0x05 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Record 7", CorrespondingMidiCode = 0x06 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Record 8", CorrespondingMidiCode = 0x07 });
            // Mute
            lsMackieKeys.Add(new MackieKey { DisplayName = "Mute 1", CorrespondingMidiCode = 0x10 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Mute 2", CorrespondingMidiCode = 0x11 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Mute 3", CorrespondingMidiCode = 0x12 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Mute 4", CorrespondingMidiCode = 0x13 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Mute 5", CorrespondingMidiCode = 0x14 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Mute 6", CorrespondingMidiCode = 0x15 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Mute 7", CorrespondingMidiCode = 0x16 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Mute 8", CorrespondingMidiCode = 0x17 });
            // Select
            lsMackieKeys.Add(new MackieKey { DisplayName = "Select 1", CorrespondingMidiCode = 0x18 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Select 2", CorrespondingMidiCode = 0x19 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Select 3", CorrespondingMidiCode = 0x1a });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Select 4", CorrespondingMidiCode = 0x1b });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Select 5", CorrespondingMidiCode = 0x1c });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Select 6", CorrespondingMidiCode = 0x1d });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Select 7", CorrespondingMidiCode = 0x1e });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Select 8", CorrespondingMidiCode = 0x1f });

            // Faders 
            lsMackieKeys.Add(new MackieKey { DisplayName = "Touch 1", CorrespondingMidiCode = 0x68 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Touch 2", CorrespondingMidiCode = 0x69 });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Touch 3", CorrespondingMidiCode = 0x6a });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Touch 4", CorrespondingMidiCode = 0x6b });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Touch 5", CorrespondingMidiCode = 0x6c });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Touch 6", CorrespondingMidiCode = 0x6d });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Touch 7", CorrespondingMidiCode = 0x6e });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Touch 8", CorrespondingMidiCode = 0x6f });

            // V-Pots 
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 1", CorrespondingMidiCode = 0x10, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 2", CorrespondingMidiCode = 0x11, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 3", CorrespondingMidiCode = 0x12, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 4", CorrespondingMidiCode = 0x13, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 5", CorrespondingMidiCode = 0x14, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 6", CorrespondingMidiCode = 0x15, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 7", CorrespondingMidiCode = 0x16, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 8", CorrespondingMidiCode = 0x17, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 1 Leds", CorrespondingMidiCode = 0x30, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 2 Leds", CorrespondingMidiCode = 0x31, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 3 Leds", CorrespondingMidiCode = 0x32, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 4 Leds", CorrespondingMidiCode = 0x33, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 5 Leds", CorrespondingMidiCode = 0x34, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 6 Leds", CorrespondingMidiCode = 0x35, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 7 Leds", CorrespondingMidiCode = 0x36, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "V-Pot 8 Leds", CorrespondingMidiCode = 0x37, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            // 7seg
            lsMackieKeys.Add(new MackieKey { DisplayName = "Time Display 1", CorrespondingMidiCode = 0x40, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            // Time Display controller codes 0x40 to 0x49 continue directly into Display A and B at
            // 0x4a and 0x4b.
            lsMackieKeys.Add(new MackieKey { DisplayName = "Time Display 2", CorrespondingMidiCode = 0x41, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Time Display 3", CorrespondingMidiCode = 0x42, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Time Display 4", CorrespondingMidiCode = 0x43, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Time Display 5", CorrespondingMidiCode = 0x44, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Time Display 6", CorrespondingMidiCode = 0x45, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Time Display 7", CorrespondingMidiCode = 0x46, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Time Display 8", CorrespondingMidiCode = 0x47, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Time Display 9", CorrespondingMidiCode = 0x48, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Time Display 10", CorrespondingMidiCode = 0x49, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            // Assignment Display
            lsMackieKeys.Add(new MackieKey { DisplayName = "Display A", CorrespondingMidiCode = 0x4a, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
            lsMackieKeys.Add(new MackieKey { DisplayName = "Display B", CorrespondingMidiCode = 0x4b, CorrespondingMidiMessageType = MidiMessageTypeKnob.Controller });
        }

        #endregion
        
        #region Buttons

        /// <summary>
        /// Writes only if something changed, then clears IsDiscardClose so the save prompt in Close
        /// is skipped for this close.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            Save();

            IsDiscardClose = false;

            CloseMe();
        }

        /// <summary>
        /// IsDiscardClose stays true here, so if there are unsaved edits, Close still offers to
        /// save them.
        /// </summary>
        private void BtnDiscard_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }
        /// <summary>
        /// Takes the same path as the discard button.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }
        #endregion

        #region Checking & saving

        /// <summary>
        /// Unless the close is forced or came through Save, any difference between the edited rows
        /// and rawBankData leads to a Yes/No prompt. The teardown after it runs in every case and
        /// the method always returns true, so the answer only decides whether the bank is written,
        /// never whether the page closes.
        /// </summary>
        public override bool Close(bool forced)
        {
            // ask to save, if there are settings in the config that were't saved
            if (!forced && IsDiscardClose && UpdateAndCheckIfAnythingChanged())
            {
                if (MessageBox.Show(Texts.sDoYouWantToSave, Texts.sSave + "?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // The check is skipped because UpdateAndCheckIfAnythingChanged has just stored
                    // the rebuilt bytes in rawBankData. A second check would find no difference
                    // and skip the write.
                    Save(false);
                }
            }

            // Disabling the display-mode combo also makes CoBDisplayMode_SelectionChanged ignore
            // any late selection events.
            EnableConfigKnobs(false);

            // Unsubscribing stops later bank reads by the device from reaching this closed page.
            CurrentDevice.BankRead -= CurrentDevice_BankRead;

            // Clearing the collection also empties the bound view.
            lsKeys.Clear();

            return true;
        }

        /// <summary>
        /// With withCHeck true, the bank is only written when UpdateAndCheckIfAnythingChanged
        /// reports a difference, and that call also places the new bytes in rawBankData. With
        /// false, rawBankData is written as it stands, so the caller must already have updated it.
        /// </summary>
        private void Save(bool withCHeck = true)
        {           
            if (withCHeck && !UpdateAndCheckIfAnythingChanged())
            {
                return;
            }
            
            // The bank of the current preset is written first. PresetReloadOnTheFly is then called
            // with the same preset ID narrowed to a byte.
            CurrentDevice.WriteRawDataToDevice((DataBankID)CurrentDevice.CurrentPreset.ID, rawBankData);
            CurrentDevice.PresetReloadOnTheFly((byte)CurrentDevice.CurrentPreset.ID);
        }

        /// <summary>
        /// Rebuilds the bank bytes from lsKeys and compares them byte by byte with rawBankData. On
        /// a difference, the rebuilt array replaces rawBankData and true is returned, so two calls
        /// with no edits in between give true and then false. Before the first bank read,
        /// rawBankData is null and the answer is always false.
        /// </summary>
        private bool UpdateAndCheckIfAnythingChanged()
        {
            if (rawBankData == null)
            {
                return false;
            }

            byte[] rawDataNew = UpdateRawData(lsKeys);
            // SequenceEqual also reports a difference when the two arrays differ in length.
            if (!rawBankData.SequenceEqual(rawDataNew))
            {
                rawBankData = rawDataNew;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Switches the save, discard and display-mode controls together. Enabling also hides the
        /// loading text; disabling leaves its visibility as it is.
        /// </summary>
        private void EnableConfigKnobs(bool enable)
        {
            BtnDiscard.IsEnabled = enable;
            BtnSave.IsEnabled = enable;
            CoBDisplayMode.IsEnabled = enable;

            if (enable)
            {
                TxBLoading.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region Filter when searching

        /// <summary>
        /// Row predicate for lsKeysView. Items that are not a KeyElement are hidden. With fewer
        /// than two search characters, or only whitespace, every row is shown. Otherwise a row is
        /// shown when its lower-cased ReadableName contains searchTxt, which is already lower case,
        /// so matching ignores case. Example: "re" shows Record, Rec 1 and Pedal (Expression), but
        /// not Stop.
        /// </summary>
        public virtual bool LsFilter(Object o)
        {
            var item = o as KeyElement;
            if (item == null)
            {
                return false;
            }

            if (!string.IsNullOrWhiteSpace(searchTxt) && searchTxt.Length > 1)
            {
                try
                {       
                    // An exception here, such as one from a null ReadableName, is swallowed and
                    // the row is hidden.
                    if (item.ReadableName.ToLower().Contains(searchTxt))
                    {
                        return true;
                    }
                }
                catch
                {
                }
                return false;
            }

            return true;
        }

        #endregion

        #region Read Device & DataReceived

        /// <summary>
        /// Handles the device's bank reply. Replies for other banks, or with the error flag set,
        /// are ignored, so the page stays in its loading state until a good reply for the current
        /// preset arrives. Order matters: the controls are enabled before the display mode is
        /// applied. The CoBDisplayMode handler, which ignores events while the combo is disabled,
        /// therefore runs against the freshly built rows.
        /// </summary>
        private void CurrentDevice_BankRead(DataBankID dataBank, byte[] rawData, bool error)
        {
            if ((int)dataBank != CurrentDevice.CurrentPreset.ID || error)
                return;

            // The rows are created from the received array before it becomes the comparison base.
            CreateListFromRawdata(rawData);

            // From here on, the change check compares against this received image.
            rawBankData = rawData;
            EnableConfigKnobs(true);

            try
            {
                // newValPos28 is taken first, so a later save writes back the value that was read
                // even if the combo cannot show it. Any exception from reading byte 28 or from
                // setting the selection is swallowed.
                newValPos28 = rawData[28];

                // Assigning only on a difference avoids firing CoBDisplayMode_SelectionChanged
                // when the index is already right. When it does fire, it sets newValPos28 again
                // from the same index.
                if (CoBDisplayMode.SelectedIndex != rawData[28])
                {
                    CoBDisplayMode.SelectedIndex = rawData[28];
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces lsKeys with one KeyElement per editable function. Each constructor receives the
        /// bank array, one or two numeric positions and a boolean. This method sets ReadableName
        /// and GroupeName, plus IsDoubleClick or MaybeNotAvailable on selected rows. The order of
        /// the Add calls is the order within each group, and in UpdateRawData a later row
        /// overwrites an earlier one that targets the same byte.
        /// </summary>
        private void CreateListFromRawdata(byte[] rawData)
        {
            // Clearing first lets a repeated bank read replace the rows instead of appending to
            // them.
            lsKeys.Clear();
          
            // Transport Control
            lsKeys.Add(new KeyElement(rawData, 71, 99, false) { ReadableName = "Stop", GroupeName = "Transport" });
            lsKeys.Add(new KeyElement(rawData, 76, 100, false) { ReadableName = "Play", GroupeName = "Transport" });
            lsKeys.Add(new KeyElement(rawData, 81, 101, false) { ReadableName = "Record", GroupeName = "Transport" });
            lsKeys.Add(new KeyElement(rawData, 73, 97, false) { ReadableName = "Skip Back", GroupeName = "Transport" });
            lsKeys.Add(new KeyElement(rawData, 78, 98, false) { ReadableName = "Skip Forward", GroupeName = "Transport" });
            lsKeys.Add(new KeyElement(rawData, 82, 126, false) { ReadableName = "Bank Left", GroupeName = "Transport" });
            lsKeys.Add(new KeyElement(rawData, 67, 125, false) { ReadableName = "Bank Right", GroupeName = "Transport" });
            lsKeys.Add(new KeyElement(rawData, 68, 122, false) { ReadableName = "Loop", GroupeName = "Transport" });
            lsKeys.Add(new KeyElement(rawData, 83, 127, false) { ReadableName = "Metronome", GroupeName = "Transport" });
            lsKeys.Add(new KeyElement(rawData, 77, 124, false) { ReadableName = "Assignable 1", GroupeName = "Transport" });
            lsKeys.Add(new KeyElement(rawData, 72, 123, false) { ReadableName = "Assignable 2", GroupeName = "Transport" });
            lsKeys.Add(new KeyElement(rawData, 66, 111, false) { ReadableName = "Magic", GroupeName = "Transport" });
            // Not Available (old: select led leds)
            lsKeys.Add(new KeyElement(rawData, 110, 121, false) { ReadableName = "Shift", GroupeName = "Transport", MaybeNotAvailable = true, });
            // These numbered rows, like Shift above, are flagged MaybeNotAvailable.
            lsKeys.Add(new KeyElement(rawData, 64, 113, false) { ReadableName = "1", GroupeName = "Transport", MaybeNotAvailable = true, });
            lsKeys.Add(new KeyElement(rawData, 69, 114, false) { ReadableName = "2", GroupeName = "Transport", MaybeNotAvailable = true, });
            lsKeys.Add(new KeyElement(rawData, 74, 115, false) { ReadableName = "3", GroupeName = "Transport", MaybeNotAvailable = true, });
            lsKeys.Add(new KeyElement(rawData, 79, 116, false) { ReadableName = "4", GroupeName = "Transport", MaybeNotAvailable = true, });
            lsKeys.Add(new KeyElement(rawData, 65, 117, false) { ReadableName = "5", GroupeName = "Transport", MaybeNotAvailable = true, });
            lsKeys.Add(new KeyElement(rawData, 70, 118, false) { ReadableName = "6", GroupeName = "Transport", MaybeNotAvailable = true, });
            lsKeys.Add(new KeyElement(rawData, 75, 119, false) { ReadableName = "7", GroupeName = "Transport", MaybeNotAvailable = true, });
            lsKeys.Add(new KeyElement(rawData, 80, 120, false) { ReadableName = "8", GroupeName = "Transport", MaybeNotAvailable = true, });
            // Double click
            string groupName = "Transport (" + Texts.sDoubleClick + ")";
            // Double-click rows use the three-argument constructor, which takes a single position.
            lsKeys.Add(new KeyElement(rawData, 95, false) { ReadableName = "Stop", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 100, false) { ReadableName = "Play", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 105, false) { ReadableName = "Record", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 97, false) { ReadableName = "Skip Back", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 102, false) { ReadableName = "Skip Forward", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 106, false) { ReadableName = "Bank Left", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 91, false) { ReadableName = "Bank Right", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 92, false) { ReadableName = "Loop", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 107, false) { ReadableName = "Metronome", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 101, false) { ReadableName = "Assignable 1", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 96, false) { ReadableName = "Assignable 2", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 90, false) { ReadableName = "Magic", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 84, false) { ReadableName = "Shift", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 88, false) { ReadableName = "1", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 93, false) { ReadableName = "2", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 98, false) { ReadableName = "3", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 103, false) { ReadableName = "4", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 89, false) { ReadableName = "5", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 94, false) { ReadableName = "6", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 99, false) { ReadableName = "7", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 104, false) { ReadableName = "8", GroupeName = groupName, IsDoubleClick = true });
            
            // Faders           
            lsKeys.Add(new KeyElement(rawData, 0x07, 0xBF, false) { ReadableName = "Select 1", GroupeName = "Fader" });
            // The position pairs of the fader buttons do not follow channel order: Select 1 uses
            // 0x07 and 0xBF, while Select 2 uses 0x09 and 0xB0. Each pair therefore has to be
            // edited per row rather than derived from the channel number.
            lsKeys.Add(new KeyElement(rawData, 0x09, 0xB0, false) { ReadableName = "Select 2", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x08, 0xB8, false) { ReadableName = "Select 3", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x12, 0xB5, false) { ReadableName = "Select 4", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x14, 0xA8, false) { ReadableName = "Select 5", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x15, 0xAB, false) { ReadableName = "Select 6", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x16, 0xAF, false) { ReadableName = "Select 7", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x17, 0xA3, false) { ReadableName = "Select 8", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x01, 0xBE, false) { ReadableName = "Rec 1", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x00, 0xB2, false) { ReadableName = "Rec 2", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x03, 0xB9, false) { ReadableName = "Rec 3", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x13, 0xB4, false) { ReadableName = "Rec 4", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x10, 0xAA, false) { ReadableName = "Rec 5", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x0E, 0xAD, false) { ReadableName = "Rec 6", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x0C, 0xA1, false) { ReadableName = "Rec 7", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x0A, 0xA4, false) { ReadableName = "Rec 8", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x06, 0xBD, false) { ReadableName = "Mute 1", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x05, 0xB1, false) { ReadableName = "Mute 2", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x04, 0xBA, false) { ReadableName = "Mute 3", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x02, 0xB3, false) { ReadableName = "Mute 4", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x0F, 0xA9, false) { ReadableName = "Mute 5", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x11, 0xAC, false) { ReadableName = "Mute 6", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x0D, 0xA0, false) { ReadableName = "Mute 7", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x0B, 0xA2, false) { ReadableName = "Mute 8", GroupeName = "Fader" });
            // Fader touch
            lsKeys.Add(new KeyElement(rawData, 0x30, false) { ReadableName = "Fader Touch 1", GroupeName = "Fader" });
            // Fader touch rows use consecutive single positions 0x30 to 0x37 in channel order.
            lsKeys.Add(new KeyElement(rawData, 0x31, false) { ReadableName = "Fader Touch 2", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x32, false) { ReadableName = "Fader Touch 3", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x33, false) { ReadableName = "Fader Touch 4", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x34, false) { ReadableName = "Fader Touch 5", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x35, false) { ReadableName = "Fader Touch 6", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x36, false) { ReadableName = "Fader Touch 7", GroupeName = "Fader" });
            lsKeys.Add(new KeyElement(rawData, 0x37, false) { ReadableName = "Fader Touch 8", GroupeName = "Fader" });
            // Fader double click
            groupName = "Fader (" + Texts.sDoubleClick + ")";
            lsKeys.Add(new KeyElement(rawData, 0x1E, false) { ReadableName = "Mute (Solo) 1", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x1D, false) { ReadableName = "Mute (Solo) 2", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x1C, false) { ReadableName = "Mute (Solo) 3", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x1A, false) { ReadableName = "Mute (Solo) 4", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x27, false) { ReadableName = "Mute (Solo) 5", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x29, false) { ReadableName = "Mute (Solo) 6", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x25, false) { ReadableName = "Mute (Solo) 7", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x23, false) { ReadableName = "Mute (Solo) 8", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x19, false) { ReadableName = "Rec. (Listen) 1", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x18, false) { ReadableName = "Rec. (Listen) 2", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x1B, false) { ReadableName = "Rec. (Listen) 3", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x2B, false) { ReadableName = "Rec. (Listen) 4", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x28, false) { ReadableName = "Rec. (Listen) 5", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x26, false) { ReadableName = "Rec. (Listen) 6", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x24, false) { ReadableName = "Rec. (Listen) 7", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x22, false) { ReadableName = "Rec. (Listen) 8", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x1F, false) { ReadableName = "Select (Options) 1", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x21, false) { ReadableName = "Select (Options) 2", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x20, false) { ReadableName = "Select (Options) 3", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x2A, false) { ReadableName = "Select (Options) 4", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x2C, false) { ReadableName = "Select (Options) 5", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x2D, false) { ReadableName = "Select (Options) 6", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x2E, false) { ReadableName = "Select (Options) 7", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x2F, false) { ReadableName = "Select (Options) 8", GroupeName = groupName, IsDoubleClick = true });
            
            // Miscellaneous      
            lsKeys.Add(new KeyElement(rawData, 0x07, true) { ReadableName = "Pedal (Expression)", GroupeName = Texts.sMisc });
            // In this group, the boolean argument is true for Pedal (Expression), Jog (Encoder)
            // and Shuttle, and false for the other rows.
            lsKeys.Add(new KeyElement(rawData, 0x6C, false) { ReadableName = "Pedal (Sustain)", GroupeName = Texts.sMisc });
            lsKeys.Add(new KeyElement(rawData, 0x01, true) { ReadableName = "Jog (Encoder)", GroupeName = Texts.sMisc });
            lsKeys.Add(new KeyElement(rawData, 0x6F, false) { ReadableName = "Jog Right (Knob)", GroupeName = Texts.sMisc, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x55, false) { ReadableName = "Jog Left (Knob)", GroupeName = Texts.sMisc, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x02, true) { ReadableName = "Shuttle", GroupeName = Texts.sMisc, MaybeNotAvailable = true });
            // The shuttle steps run from +7 at 0x8F down to -7 at 0x81, one position per step,
            // with 0 at 0x88.
            groupName = "Shuttle (" + Texts.tJogShutDlgKnobFunc + ")";
            lsKeys.Add(new KeyElement(rawData, 0x8F, false) { ReadableName = "Shuttle +7", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x8E, false) { ReadableName = "Shuttle +6", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x8D, false) { ReadableName = "Shuttle +5", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x8C, false) { ReadableName = "Shuttle +4", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x8B, false) { ReadableName = "Shuttle +3", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x8A, false) { ReadableName = "Shuttle +2", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x89, false) { ReadableName = "Shuttle +1", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x88, false) { ReadableName = "Shuttle 0", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x87, false) { ReadableName = "Shuttle -1", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x86, false) { ReadableName = "Shuttle -2", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x85, false) { ReadableName = "Shuttle -3", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x84, false) { ReadableName = "Shuttle -4", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x83, false) { ReadableName = "Shuttle -5", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x82, false) { ReadableName = "Shuttle -6", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x81, false) { ReadableName = "Shuttle -7", GroupeName = groupName, MaybeNotAvailable = true });
            
            // Encoder
            groupName = "Encoder (" + Texts.sRotate + ")";
            lsKeys.Add(new KeyElement(rawData, 0x03, 0x03, true) { ReadableName = "Volume", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x04, 0x04, true) { ReadableName = "Volume Pressed", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x05, 0x05, true) { ReadableName = "Pan", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x06, 0x06, true) { ReadableName = "Pan Pressed", GroupeName = groupName, MaybeNotAvailable = true });
            
            lsKeys.Add(new KeyElement(rawData, 0x10, 0x10, true) { ReadableName = "Assignable North 1 / Up", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x11, 0x11, true) { ReadableName = "Assignable North 2 / Down", GroupeName = groupName, MaybeNotAvailable = true});
            lsKeys.Add(new KeyElement(rawData, 0x12, 0x12, true) { ReadableName = "Assignable North 3", GroupeName = groupName, MaybeNotAvailable = true});
            lsKeys.Add(new KeyElement(rawData, 0x13, 0x13, true) { ReadableName = "Assignable North 4", GroupeName = groupName, MaybeNotAvailable = true});
            lsKeys.Add(new KeyElement(rawData, 0x20, 0x20, true) { ReadableName = "Assignable South 5 / Up", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x21, 0x21, true) { ReadableName = "Assignable South 6 / Down", GroupeName = groupName, MaybeNotAvailable = true});
            lsKeys.Add(new KeyElement(rawData, 0x22, 0x22, true) { ReadableName = "Assignable South 7", GroupeName = groupName, MaybeNotAvailable = true});
            lsKeys.Add(new KeyElement(rawData, 0x23, 0x23, true) { ReadableName = "Assignable South 8", GroupeName = groupName, MaybeNotAvailable = true});
            // EQ Freq and Gain rows interleave: Freq uses the even positions 0x30 to 0x36 and Gain
            // the odd ones 0x31 to 0x37. Width follows at 0x38 to 0x3b.
            lsKeys.Add(new KeyElement(rawData, 0x30, 0x30, true) { ReadableName = "EQ 1 Freq / Up", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x32, 0x32, true) { ReadableName = "EQ 2 Freq / Up", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x34, 0x34, true) { ReadableName = "EQ 3 Freq / Up", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x36, 0x36, true) { ReadableName = "EQ 4 Freq / Up", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x31, 0x31, true) { ReadableName = "EQ 1 Gain / Down", GroupeName = groupName, MaybeNotAvailable = true});
            lsKeys.Add(new KeyElement(rawData, 0x33, 0x33, true) { ReadableName = "EQ 2 Gain / Down", GroupeName = groupName, MaybeNotAvailable = true});
            lsKeys.Add(new KeyElement(rawData, 0x35, 0x35, true) { ReadableName = "EQ 3 Gain / Down", GroupeName = groupName, MaybeNotAvailable = true});
            lsKeys.Add(new KeyElement(rawData, 0x37, 0x37, true) { ReadableName = "EQ 4 Gain / Down", GroupeName = groupName, MaybeNotAvailable = true});
            lsKeys.Add(new KeyElement(rawData, 0x38, 0x38, true) { ReadableName = "EQ 1 Width", GroupeName = groupName, MaybeNotAvailable = true});
            lsKeys.Add(new KeyElement(rawData, 0x39, 0x39, true) { ReadableName = "EQ 2 Width", GroupeName = groupName, MaybeNotAvailable = true});
            lsKeys.Add(new KeyElement(rawData, 0x3a, 0x3a, true) { ReadableName = "EQ 3 Width", GroupeName = groupName, MaybeNotAvailable = true});
            lsKeys.Add(new KeyElement(rawData, 0x3b, 0x3b, true) { ReadableName = "EQ 4 Width", GroupeName = groupName, MaybeNotAvailable = true});
                         
            // Encoder Click     
            groupName = "Encoder (Click)";
            // Click rows reuse numbers such as 0x38 to 0x3F that also appear in the rotate group
            // above, but they go through the three-argument constructor.
            lsKeys.Add(new KeyElement(rawData, 0x70, false) { ReadableName = "Vol", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x71, false) { ReadableName = "Pan", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x38, false) { ReadableName = "Assignable North 1 / Main", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x39, false) { ReadableName = "Assignable North 2", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x3A, false) { ReadableName = "Assignable North 3", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x3B, false) { ReadableName = "Assignable North 4", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x3C, false) { ReadableName = "Assignable South 5 / Main", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x3D, false) { ReadableName = "Assignable South 6", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x3E, false) { ReadableName = "Assignable South 7", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x3F, false) { ReadableName = "Assignable South 8", GroupeName = groupName, MaybeNotAvailable = true });
            lsKeys.Add(new KeyElement(rawData, 0x74, false) { ReadableName = "EQ 1", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x75, false) { ReadableName = "EQ 2", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x76, false) { ReadableName = "EQ 3", GroupeName = groupName });
            lsKeys.Add(new KeyElement(rawData, 0x77, false) { ReadableName = "EQ 4", GroupeName = groupName });

            // Encoder double click
            groupName = "Encoder (" + Texts.sDoubleClick + ")";
            // Double-click encoder rows cover 0x78 to 0x7F, directly after the EQ click rows at
            // 0x74 to 0x77.
            lsKeys.Add(new KeyElement(rawData, 0x78, false) { ReadableName = "Vol", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x79, false) { ReadableName = "Pan", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x7A, false) { ReadableName = "Assignable North", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x7B, false) { ReadableName = "Assignable South", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x7C, false) { ReadableName = "EQ 1", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x7D, false) { ReadableName = "EQ 2", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x7E, false) { ReadableName = "EQ 3", GroupeName = groupName, IsDoubleClick = true });
            lsKeys.Add(new KeyElement(rawData, 0x7F, false) { ReadableName = "EQ 4", GroupeName = groupName, IsDoubleClick = true });

        }

        #endregion

        #region Update RawData

        /// <summary>
        /// Builds a new bank image from rawBankData and the given rows without touching
        /// rawBankData, so the caller can compare old and new. Byte 28 gets the display mode and
        /// the three LED tables are reset to NotAvailable. Then every row writes its knob value and
        /// message type, and, when it has an LED, its entry in the table for its LED message type.
        /// rawBankData must not be null, which UpdateAndCheckIfAnythingChanged checks before
        /// calling.
        /// </summary>
        private byte[] UpdateRawData(ObservableCollection<KeyElement> ls)
        {
            // Clone gives a separate array, so none of the writes below reach rawBankData before
            // the comparison.
            byte[] rawData = (byte[])rawBankData.Clone();

            rawData[28] = newValPos28;
            
            // Clear Led-Values (Set to 0xFF)
            for (int i = 0x40; i < 0x40 + 128; i++)
            {
                // Resets 0x40 to 0xBF, the note-on table used below with base 0x40. Without this
                // reset, an entry from the device would remain for an LED value that no row claims
                // any more.
                rawData[i] = NotAvailable;
            }
            for (int i = 0x40 + 128; i < 0x40 + 256; i++)
            {
                // Resets 0xC0 to 0x13F, the note-off table at base 0x40 + 128.
                rawData[i] = NotAvailable;
            }
            for (int i = 0x340; i < 0x340 + 128; i++)
            {
                // Resets 0x340 to 0x3BF, the controller table.
                rawData[i] = NotAvailable;
            }

            foreach (KeyElement kel in ls)
            {
                // The message type is the enum value as a byte. When IsDoubleClickEnabled is true,
                // bit 4 is set through Funcs.SetBit; null behaves like false.
                byte msgType = (byte)kel.MessageType;

                if (kel.IsDoubleClickEnabled != null)
                {
                    if (kel.IsDoubleClickEnabled.Value)
                    {
                        msgType = Funcs.SetBit(msgType, 4, true);
                    }
                }
                
                // The knob value byte is copied as it is.
                rawData[kel.RawPosKnob] = kel.KnobValue; // Value
                // Only the low five bits are cleared, so the upper three bits of the options byte
                // keep what the device sent. Example: options 0xE5 with type 0x02 give 0xE5 & 0xE0
                // = 0xE0, then 0xE0 | 0x02 = 0xE2.
                rawData[kel.RawPosKnobOptions] &= 0xE0; // Clear msgTyp value
                rawData[kel.RawPosKnobOptions] |= msgType;

                // for "NotAvailable" it's 0x80 to not find the target
                if (kel.LEDValue != 0x80)
                {

                        // The LED value is the index into the table chosen by MessageTypeLED, and
                        // the byte stored there is the row's RawPosLED. Example: LEDValue 0x10
                        // with NoteOn writes to 0x50, and with Controller to 0x350. Other message
                        // types write no LED entry. When two rows share value and type, the later
                        // row in lsKeys wins, which is what ComboBox_SelectionChanged warns about.
                        switch (kel.MessageTypeLED)
                        {
                            case MidiMessageTypeKnob.NoteOn:
                            rawData[kel.LEDValue + 0x40] = (byte)kel.RawPosLED;
                            break;

                            case MidiMessageTypeKnob.NoteOff:
                            // Note-off entries start 128 bytes after the note-on table, at 0xC0
                            // plus the LED value.
                            rawData[kel.LEDValue + 0x40 + 128] = (byte)kel.RawPosLED;
                            break;

                        case MidiMessageTypeKnob.Controller:
                            rawData[kel.LEDValue + 0x340] = (byte)kel.RawPosLED;
                            break;
                    }                                                       
                }
            }

            // Every byte not written above still holds the value from rawBankData.
            return rawData;
        }
        #endregion

        #region Combos

        private void ComboBoxValueToSend_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each combo gets its own list object holding the shared MackieKey items, so the static
        /// list itself is never bound directly.
        /// </summary>
        private void ComboBoxMackie_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ComboBox).ItemsSource = new List<MackieKey>(lsMackieKeys);
        }

        /// <summary>
        /// Offers every MidiMessageTypeKnob value in enum order.
        /// </summary>
        private void ComboBoxMsgType_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ComboBox).ItemsSource = Enum.GetValues(typeof(MidiMessageTypeKnob)).Cast<MidiMessageTypeKnob>();
        }

        /// <summary>
        /// Channels are offered as the bytes 1 to 16.
        /// </summary>
        private void ComboBoxChannel_Loaded(object sender, RoutedEventArgs e)
        {
            var chans = new byte[16];
            for (byte i = 0; i < 16; i++)
            {
                chans[i] = (byte)(i + 1);
            }
            (sender as ComboBox).ItemsSource = chans;
        }

        /// <summary>
        /// Rechecks LED assignments after any row combo changes. Rows are grouped by LEDValue
        /// together with MessageTypeLED. Every group with more than one row and an LED value below
        /// 0x80 marks all its rows with HasError and shows the warning; 0x80 counts as no LED and
        /// may be shared freely. Example: two rows at 0x05 as NoteOn are flagged, while 0x05 as
        /// NoteOn and 0x05 as Controller are not.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Events are ignored until the first one from the row with InternalID 0x23; after
            // that, every event runs the check.
            if (!cobActivated)
            {
                // The sender's DataContext has to be a KeyElement at this point.
                if (((sender as ComboBox).DataContext as KeyElement).InternalID == 0x23)
                {
                    cobActivated = true;
                }
                else
                {
                    return;
                }
            }

            // Check for LED 
            if (hadError)
            {
                // Old marks are cleared first so that rows whose duplicate has been resolved lose
                // their error. This only runs when the previous check found a duplicate.
                foreach(var kel in lsKeys.Where(g => g.HasError))
                {
                    kel.HasError = false;
                }
            }

            // The anonymous key compares both properties by value, so each group holds the rows
            // sharing one LED value and one LED message type.
            var grouped = lsKeys.GroupBy(x => new
            {
                x.LEDValue,
                x.MessageTypeLED
            }).Where(g => g.Count() > 1);

            bool error = false;
            foreach (var grp in grouped)
            {
                // Groups at 0x80 and above are skipped, so the shared no-LED value never raises
                // the warning.
                if (grp.Key.LEDValue < 0x80)
                {
                    error = true;
                    foreach(var item in grp)
                    {
                        item.HasError = true;
                    }
                }
            }

            // Collapsed rather than Hidden, so when there is no duplicate the warning takes no
            // layout space.
            hadError = error;
            TxtLEDDuplicateError.Visibility = (error) ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
        
        #region Search per Keyboard

        /// <summary>
        /// Updates searchTxt and refreshes the view only when the result can change: when the text
        /// crosses the two-character threshold in either direction, or while it has two or more
        /// characters. Example: typing "r" does nothing and "re" filters. Deleting back to "r"
        /// stores "r" and refreshes, which LsFilter treats as no filter.
        /// </summary>
        private void TxBSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text events raised before the constructor creates the view are ignored.
            if (lsKeysView != null)
            {
               if ((searchTxt.Length >= 2 && TxBSearch.Text.Length <= 1) || (TxBSearch.Text.Length >= 2 && searchTxt.Length <= 1))
                {
                    searchTxt = TxBSearch.Text.ToLower();

                    lsKeysView.Refresh();
                }
                else if (TxBSearch.Text.Length >= 2)
                {
                    searchTxt = TxBSearch.Text.ToLower();

                    lsKeysView.Refresh();
                }
            }
        }

        #endregion

        #region Special: combobox knobDisplay enable
        /// <summary>
        /// Handles the display mode combo. Events while the combo is disabled, during loading and
        /// after Close, change nothing. Index 0 turns DisplayMidiKeys on for every row and any
        /// other index turns it off, and each row then runs UpdateMackieKeys. The index is kept in
        /// newValPos28 so that the next UpdateRawData writes it to byte 28.
        /// </summary>
        private void CoBDisplayMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return;  }

            bool enableKeys = ((sender as ComboBox).SelectedIndex == 0);

            // save val for update
            newValPos28 = (byte)(sender as ComboBox).SelectedIndex;

            // Every row is updated, including rows hidden by the search filter.
            foreach (var key in lsKeys)
            { 
                key.DisplayMidiKeys = enableKeys;
                key.UpdateMackieKeys();
            }
        }
        #endregion

        #region Midi Mapping
        /// <summary>
        /// Returns the bytes 0 to 128, 129 values in all. The list therefore ends with 0x80, the
        /// value that UpdateRawData and the duplicate check treat as no LED. The byte counter stops
        /// at 129, below the byte limit of 255.
        /// </summary>
        public static byte[] GetMidiValueList()
        {
            byte[] arr = new byte[129];
            for (byte i = 0; i < 129; i++)
            {
                arr[i] = i;
            }
            return arr;
        }

        /// <summary>
        /// Before the value list opens, greys out each number that a row of the same MessageType
        /// already uses as its knob value, and turns the others white. The current row is part of
        /// lsKeys, so its own value is greyed too. The combo must sit in a ContentPresenter whose
        /// Content is the KeyElement, and its ItemsSource must be a List&lt;MidiListElement&gt;.
        /// </summary>
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            var ksend = (((sender as ComboBox).TemplatedParent as ContentPresenter).Content as KeyElement);
            var curType = ksend.MessageType;

            foreach(var mle in ((sender as ComboBox).ItemsSource as List<MidiListElement>))
            {
                if (lsKeys.Any(x => x.MessageType == curType && x.KnobValue == mle.No))
                {
                    mle.Col = colGreyedOut;
                }
                else if (mle.Col != colWhite)
                {
                    // The colour is only assigned when the item is not already white; the brushes
                    // are compared by reference.
                    mle.Col = colWhite;
                }
            }
        }

        /// <summary>
        /// Returns the chosen item to white, since the open handler greys any value in use,
        /// including the current row's own.
        /// </summary>
        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            if ((sender as ComboBox).SelectedItem != null)
            {
                ((sender as ComboBox).SelectedItem as MidiListElement).Col = colWhite;
            }
        }

        /// <summary>
        /// Applies the same greying as ComboBox_DropDownOpened, but matched on MessageTypeLED and
        /// LEDValue, so it shows which LED numbers are taken for the row's LED message type. Entry
        /// 0x80 is greyed as soon as any row of that type uses it, although the duplicate check
        /// allows sharing it.
        /// </summary>
        private void ComboBox_DropDownOpened_LED(object sender, EventArgs e)
        {
            var ksend = (((sender as ComboBox).TemplatedParent as ContentPresenter).Content as KeyElement);
            var curType = ksend.MessageTypeLED;

            foreach (var mle in ((sender as ComboBox).ItemsSource as List<MidiListElement>))
            {
                if (lsKeys.Any(x => x.MessageTypeLED == curType && x.LEDValue == mle.No))
                {
                    mle.Col = colGreyedOut;
                }
                else if (mle.Col != colWhite)
                {
                    mle.Col = colWhite;
                }
            }
        }

        /// <summary>
        /// Resets the selected LED item to white, as ComboBox_DropDownClosed does for knob values.
        /// </summary>
        private void ComboBox_DropDownClosed_LED(object sender, EventArgs e)
        {
            if ((sender as ComboBox).SelectedItem != null)
            {
                ((sender as ComboBox).SelectedItem as MidiListElement).Col = colWhite;
            }
        }
        #endregion
    }

}
