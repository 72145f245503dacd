/*
 * Keeps two view models in step with a D400 control surface over MIDI: D400E stands for an
 * extension unit with eight faders, eight touch flags, three banks of eight knob LED states and a
 * serial number, and D400T stands for a transport unit with a list of LED ring encoders. Each
 * class subscribes to Main.MidiMessageReceived in its constructor, decodes the messages it cares
 * about into its fields, and raises PropertyChanged so bound views refresh. Traffic also goes the
 * other way: writing a FaderNPosition property sends a pitch bend through Main.SendMessage, and in
 * test mode each knob toggle sends a NoteOn back. The shared D400 reference is the only link
 * between the two classes and the device.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using UsbLibrary;
using Path = System.IO.Path;
using System.IO;
using System.Windows;
using System.ComponentModel;
using System.Timers;
using static DradeTia.MainWindow;
using DradeTia.Resources;

namespace DradeTia
{
    /// <summary>
    /// Tracks one extension unit. ID picks which MIDI cables belong to it and is passed as the last
    /// argument of every SendMessage call it makes.
    /// </summary>
    public class D400E : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the delegate to a local before the null check so an unsubscribe between the check
        /// and the call cannot leave a null handler being invoked.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Zero-based unit index. The receive filter accepts cable ID and cable ID + 8, so unit 1
        /// listens on cables 1 and 9.
        /// </summary>
        public int ID;
        private D400 Main;

        private bool _IsConnected;
        private string _DeviceSerial = "-";
        private string _DeviceVersion = "-";
        /// <summary>
        /// Twelve slots start as spaces, and the space marks a slot as not yet received.
        /// SerialElementReceived publishes nothing while any space remains.
        /// </summary>
        private char[] RawSerial = new char[12] { ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ' };

        private bool _Fader1IsTouched;
        private bool _Fader2IsTouched;
        private bool _Fader3IsTouched;
        private bool _Fader4IsTouched;
        private bool _Fader5IsTouched;
        private bool _Fader6IsTouched;
        private bool _Fader7IsTouched;
        private bool _Fader8IsTouched;

        /// <summary>
        /// The property setters run before Main is stored, so they only raise PropertyChanged,
        /// which has no subscribers yet at this point.
        /// </summary>
        public D400E(D400 Main, int ID)
        {
            IsConnected = false;
            IsMain = false;

            this.ID = ID;
            this.Main = Main;

            Main.MidiMessageReceived += Main_MidiMessageReceived;
        }

        private void Main_MidiMessageReceived(MidiMessage msg)
        {
            // Cables 8 and up must equal ID + 8, and cables below 8 must equal ID. For ID 2,
            // cables 2 and 10 pass, and cables 3 and 9 are dropped.
            if (msg.Cable >= 8 && msg.Cable != ID + 8) return;
            if (msg.Cable < 8 && msg.Cable != ID) return;

            switch (msg.Type)
            {
                case MidiMessageType.PitchBend:

                    // Builds the 14-bit pitch bend value from Data2 (high 7 bits) and Data1 (low 7
                    // bits), then divides it down to a 0–4095 range with integer division.
                    // Example: Data2 64 and Data1 0 give 8192, and 8192 / 4 = 2048. Data2 127 and
                    // Data1 127 give 16383 / 4 = 4095.
                    int nPos = ((msg.Data2 * 128) + msg.Data1) / 4; 

                    // The range check keeps stored positions within 0–4095, and channels 0–7
                    // select faders 1–8. SetFaderPos writes the backing field without calling the
                    // public setter, so a move reported by the device is not sent straight back to
                    // it.
                    if (nPos < 4096 && nPos > -1 && msg.Channel <= 7)
                        SetFaderPos(msg.Channel, nPos);
                    break;
                // Notes 48–55 are the touch sensors of faders 1–8. A value of 2 sets the flag, and
                // any other value clears it.
                case MidiMessageType.NoteOn:
                    switch (msg.Data1)
                    {
                        case 48:
                            Fader1IsTouched = msg.Data2 == 2;
                            break;
                        case 49:
                            Fader2IsTouched = msg.Data2 == 2;
                            break;
                        case 50:
                            Fader3IsTouched = msg.Data2 == 2;
                            break;
                        case 51:
                            Fader4IsTouched = msg.Data2 == 2;
                            break;
                        case 52:
                            Fader5IsTouched = msg.Data2 == 2;
                            break;
                        case 53:
                            Fader6IsTouched = msg.Data2 == 2;
                            break;
                        case 54:
                            Fader7IsTouched = msg.Data2 == 2;
                            break;
                        case 55:
                            Fader8IsTouched = msg.Data2 == 2;
                            break;
                    }

                    // Only presses (value 2) count here, and only in test mode. The note numbers
                    // follow no simple order: note 6 is left knob 0 with ID 189, and note 1 is
                    // right knob 0 with ID 190. The second argument is the ID echoed back to the
                    // device. Touch notes 48–55 match no case, so they reach this switch without
                    // effect.
                    if (msg.Data2 == 2 && Main.TestModeEnabled)
                        switch(msg.Data1)
                        {
                            case 06:
                                ToggleKnobsLeftsIsOn(0, 189);
                                break;
                            case 05:
                                ToggleKnobsLeftsIsOn(1, 177);
                                break;
                            case 04:
                                ToggleKnobsLeftsIsOn(2, 186);
                                break;
                            case 02:
                                ToggleKnobsLeftsIsOn(3, 179);
                                break;
                            case 15:
                                ToggleKnobsLeftsIsOn(4, 169);
                                break;
                            case 17:
                                ToggleKnobsLeftsIsOn(5, 172);
                                break;
                            case 13:
                                ToggleKnobsLeftsIsOn(6, 160);
                                break;
                            case 11:
                                ToggleKnobsLeftsIsOn(7, 162);
                                break;
                            case 01:
                                ToggleKnobsRightsIsOn(0, 190);
                                break;
                            case 00:
                                ToggleKnobsRightsIsOn(1, 178);
                                break;
                            case 03:
                                ToggleKnobsRightsIsOn(2, 185);
                                break;
                            case 19:
                                ToggleKnobsRightsIsOn(3, 180);
                                break;
                            case 16:
                                ToggleKnobsRightsIsOn(4, 170);
                                break;
                            case 14:
                                ToggleKnobsRightsIsOn(5, 173);
                                break;
                            case 12:
                                ToggleKnobsRightsIsOn(6, 161);
                                break;
                            case 10:
                                ToggleKnobsRightsIsOn(7, 164);
                                break;
                            case 07:
                                ToggleKnobsLowersIsOn(0, 191);
                                break;
                            case 09:
                                ToggleKnobsLowersIsOn(1, 176);
                                break;
                            case 08:
                                ToggleKnobsLowersIsOn(2, 184);
                                break;
                            case 18:
                                ToggleKnobsLowersIsOn(3, 181);
                                break;
                            case 20:
                                ToggleKnobsLowersIsOn(4, 168);
                                break;
                            case 21:
                                ToggleKnobsLowersIsOn(5, 171);
                                break;
                            case 22:
                                ToggleKnobsLowersIsOn(6, 175);
                                break;
                            case 23:
                                ToggleKnobsLowersIsOn(7, 163);
                                break;
                        }
                    break;
            }
        }

        /// <summary>
        /// The knob arrays are changed in place, so their references never change. Raising the
        /// three names forces bound views to read the arrays again.
        /// </summary>
        public void RefreshAllButtonStates()
        {
            OnPropertyChanged("KnobsLeftsIsOn");
            OnPropertyChanged("KnobsRightsIsOn");
            OnPropertyChanged("KnobsLowersIsOn");
        }

        /// <summary>
        /// no must be 0–7, or the array index throws. The flip mutates the array in place, which on
        /// its own raises no notification, so the explicit OnPropertyChanged tells bindings. The
        /// test-mode check is repeated because this method is public and can be called from outside
        /// the receive handler. Convert.ToInt32 turns the new state into 1 or 0 for the NoteOn
        /// value.
        /// </summary>
        public void ToggleKnobsLeftsIsOn(int no, byte knobID)
        {
            KnobsLeftsIsOn[no] = !KnobsLeftsIsOn[no];
            OnPropertyChanged("KnobsLeftsIsOn");

            if (Main.TestModeEnabled)
                Main.SendMessage(MidiMessageType.NoteOn, knobID, Convert.ToInt32(KnobsLeftsIsOn[no]), 0, ID);
        }

        /// <summary>
        /// Same as ToggleKnobsLeftsIsOn but for the right bank. Example: pressing note 0 in test
        /// mode flips KnobsRightsIsOn[1] and sends NoteOn 178 with 1 or 0.
        /// </summary>
        public void ToggleKnobsRightsIsOn(int no, byte knobID)
        {
            KnobsRightsIsOn[no] = !KnobsRightsIsOn[no];
            OnPropertyChanged("KnobsRightsIsOn");

            if (Main.TestModeEnabled)
                Main.SendMessage(MidiMessageType.NoteOn, knobID, Convert.ToInt32(KnobsRightsIsOn[no]), 0, ID);
        }

        /// <summary>
        /// Same pattern for the lower bank. Example: note 23 flips KnobsLowersIsOn[7] and sends
        /// NoteOn 163.
        /// </summary>
        public void ToggleKnobsLowersIsOn(int no, byte knobID)
        {
            KnobsLowersIsOn[no] = !KnobsLowersIsOn[no];
            OnPropertyChanged("KnobsLowersIsOn");

            if (Main.TestModeEnabled)
                Main.SendMessage(MidiMessageType.NoteOn, knobID, Convert.ToInt32(KnobsLowersIsOn[no]), 0, ID);
        }

        /// <summary>
        /// Each array holds eight states, indexed by the no argument of the matching Toggle method.
        /// </summary>
        private bool[] _KnobsLeftsIsOn = new bool[8];
        private bool[] _KnobsRightsIsOn = new bool[8];
        private bool[] _KnobsLowersIsOn = new bool[8];

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool IsConnected { get
            {
                return _IsConnected;
            }
            set
            {
                _IsConnected = value;
                OnPropertyChanged("IsConnected");
            }
        }

        public string DeviceSerial
        {
            get
            {
                return _DeviceSerial;
            }
            set
            {
                _DeviceSerial = value;
                OnPropertyChanged("DeviceSerial");
            }
        }
        public string DeviceVersion
        {
            get
            {
                return _DeviceVersion;
            }
            set
            {
                _DeviceVersion = value;
                OnPropertyChanged("DeviceVersion");
            }
        }

        #region SysEx Messages
        /// <summary>
        /// pos is one-based, so valid values are 1–12, and anything else throws on the array index.
        /// The string is published only when the first slot holds character code 68 and no slot
        /// still holds code 32, the space used to fill RawSerial. RawSerial is never reset, so once
        /// it is complete, each later element republishes the serial with that one slot replaced.
        /// </summary>
        public void SerialElementReceived(int pos, char txt)
        {
            RawSerial[pos - 1] = txt;
            if (RawSerial[0] != 68) return;

            for (int i = 0; i < RawSerial.Length; i++)
                if (RawSerial[i] == 32) return;

            DeviceSerial = new string(RawSerial);
            return;
        }
        #endregion

        #region NoteOn/Sysex Messages-Area

        /// <summary>
        /// The cast binds before the multiplication, so pos is truncated to an int and then scaled
        /// by 4, which undoes the divide-by-4 on receive: 2048 becomes 8192. faderNo is one-based
        /// here and becomes the zero-based channel, so fader 1 goes out on channel 0 of this unit's
        /// ID.
        /// </summary>
        private void SendFaderPos(double pos, int faderNo)
        {
            int nPos = (int)pos * 4;

            Main.SendMessage(MidiMessageType.PitchBend, nPos, 0, faderNo - 1, ID);
        }

        #endregion

        #region Controller-Area
        /// <summary>
        /// Set to false by the constructor. As an auto-property it raises no PropertyChanged when
        /// it changes.
        /// </summary>
        public bool IsMain { get; set; }
        // Knobss
        public bool[] KnobsLeftsIsOn
        {
            // The getter returns the live array, so callers that change elements directly must
            // call RefreshAllButtonStates or raise the change themselves.
            get
            {
                return _KnobsLeftsIsOn;
            }
            // Replacing the whole array notifies bindings. Toggle methods index up to 7, so a
            // replacement shorter than eight makes them throw.
            set
            {
                _KnobsLeftsIsOn = value;
                OnPropertyChanged("KnobsLeftsIsOn");
            }
        }
        public bool[] KnobsRightsIsOn
        {
            get
            {
                return _KnobsRightsIsOn;
            }
            set
            {
                _KnobsRightsIsOn = value;
                OnPropertyChanged("KnobsRightsIsOn");
            }
        }
        public bool[] KnobsLowersIsOn
        {
            get
            {
                return _KnobsLowersIsOn;
            }
            set
            {
                _KnobsLowersIsOn = value;
                OnPropertyChanged("KnobsLowersIsOn");
            }
        }

        // Touches
        public bool Fader1IsTouched
        {
            // Written from the NoteOn handler for note 48. The other seven touch properties follow
            // the same pattern for notes 49–55.
            get
            {
                return _Fader1IsTouched;
            }
            set
            {
                _Fader1IsTouched = value;
                OnPropertyChanged("Fader1IsTouched");
            }
        }
        public bool Fader2IsTouched
        {
            get
            {
                return _Fader2IsTouched;
            }
            set
            {
                _Fader2IsTouched = value;
                OnPropertyChanged("Fader2IsTouched");
            }
        }
        public bool Fader3IsTouched
        {
            get
            {
                return _Fader3IsTouched;
            }
            set
            {
                _Fader3IsTouched = value;
                OnPropertyChanged("Fader3IsTouched");
            }
        }
        public bool Fader4IsTouched
        {
            get
            {
                return _Fader4IsTouched;
            }
            set
            {
                _Fader4IsTouched = value;
                OnPropertyChanged("Fader4IsTouched");
            }
        }
        public bool Fader5IsTouched
        {
            get
            {
                return _Fader5IsTouched;
            }
            set
            {
                _Fader5IsTouched = value;
                OnPropertyChanged("Fader5IsTouched");
            }
        }
        public bool Fader6IsTouched
        {
            get
            {
                return _Fader6IsTouched;
            }
            set
            {
                _Fader6IsTouched = value;
                OnPropertyChanged("Fader6IsTouched");
            }
        }
        public bool Fader7IsTouched
        {
            get
            {
                return _Fader7IsTouched;
            }
            set
            {
                _Fader7IsTouched = value;
                OnPropertyChanged("Fader7IsTouched");
            }
        }
        public bool Fader8IsTouched
        {
            get
            {
                return _Fader8IsTouched;
            }
            set
            {
                _Fader8IsTouched = value;
                OnPropertyChanged("Fader8IsTouched");
            }
        }

        // Faders
        public void SetFaderPos(int no, int val)
        {
            // no is zero-based (0–7, the pitch bend channel), and any other value is ignored with
            // no error. Writing the backing fields directly skips the public setters, so no
            // SendFaderPos call results. The Fader1Position–Fader8Position setters are for UI
            // writes.
            switch (no)
            {
                case 0:
                    _Fader1Position = val;
                    OnPropertyChanged("Fader1Position");
                    break;
                case 1:
                    _Fader2Position = val;
                    OnPropertyChanged("Fader2Position");
                    break;
                case 2:
                    _Fader3Position = val;
                    OnPropertyChanged("Fader3Position");
                    break;
                case 3:
                    _Fader4Position = val;
                    OnPropertyChanged("Fader4Position");
                    break;
                case 4:
                    _Fader5Position = val;
                    OnPropertyChanged("Fader5Position");
                    break;
                case 5:
                    _Fader6Position = val;
                    OnPropertyChanged("Fader6Position");
                    break;
                case 6:
                    _Fader7Position = val;
                    OnPropertyChanged("Fader7Position");
                    break;
                case 7:
                    _Fader8Position = val;
                    OnPropertyChanged("Fader8Position");
                    break;
            }
        }

        /// <summary>
        /// Fields hold positions in the 0–4095 range when written from incoming pitch bend. Values
        /// written through the public setters are not range-checked.
        /// </summary>
        private int _Fader1Position;
        private int _Fader2Position;
        private int _Fader3Position;
        private int _Fader4Position;
        private int _Fader5Position;
        private int _Fader6Position;
        private int _Fader7Position;
        private int _Fader8Position;

        
        public int Fader1Position
        {
            get
            {
                return _Fader1Position;
            }
            set
            {
                // The equality guard stops a redundant send. It also prevents a loop: when a
                // binding writes back the value the device just reported, it matches the field and
                // nothing goes out.
                if (_Fader1Position == value) return;

                _Fader1Position = value;
                OnPropertyChanged("Fader1Position");

                // The fader number is one-based here. SendFaderPos turns 1 into channel 0 and
                // multiplies the value by 4, so writing 1000 sends 4000.
                SendFaderPos(value, 1);
            }
        }
        public int Fader2Position
        {
            get
            {
                return _Fader2Position;
            }
            set
            {
                if (_Fader2Position == value) return;

                _Fader2Position = value;
                OnPropertyChanged("Fader2Position");

                // Fader 2 goes out on channel 1. The setters for faders 3–8 repeat this pattern
                // with their own numbers.
                SendFaderPos(value, 2);
            }
        }
        public int Fader3Position
        {
            get
            {
                return _Fader3Position;
            }
            set
            {
                if (_Fader3Position == value) return;

                _Fader3Position = value;
                OnPropertyChanged("Fader3Position");

                SendFaderPos(value, 3);
            }
        }
        public int Fader4Position
        {
            get
            {
                return _Fader4Position;
            }
            set
            {
                if (_Fader4Position == value) return;

                _Fader4Position = value;
                OnPropertyChanged("Fader4Position");

                SendFaderPos(value, 4);
            }
        }
        public int Fader5Position
        {
            get
            {
                return _Fader5Position;
            }
            set
            {
                if (_Fader5Position == value) return;

                _Fader5Position = value;
                OnPropertyChanged("Fader5Position");

                SendFaderPos(value, 5);
            }
        }
        public int Fader6Position
        {
            get
            {
                return _Fader6Position;
            }
            set
            {
                if (_Fader6Position == value) return;

                _Fader6Position = value;
                OnPropertyChanged("Fader6Position");

                SendFaderPos(value, 6);
            }
        }
        public int Fader7Position
        {
            get
            {
                return _Fader7Position;
            }
            set
            {
                if (_Fader7Position == value) return;

                _Fader7Position = value;
                OnPropertyChanged("Fader7Position");

                SendFaderPos(value, 7);
            }
        }
        public int Fader8Position
        {
            get
            {
                return _Fader8Position;
            }
            set
            {
                if (_Fader8Position == value) return;

                _Fader8Position = value;
                OnPropertyChanged("Fader8Position");

                SendFaderPos(value, 8);
            }
        }

        // Mutes / Recs / Solos
        public ButtonState Mute1 { get; set; }
        /// <summary>
        /// These ButtonState auto-properties raise no PropertyChanged, so bound views see changes
        /// only if ButtonState notifies on its own or the binding is refreshed.
        /// </summary>
        public ButtonState Mute2 { get; set; }
        public ButtonState Mute3 { get; set; }
        public ButtonState Mute4 { get; set; }
        public ButtonState Mute5 { get; set; }
        public ButtonState Mute6 { get; set; }
        public ButtonState Mute7 { get; set; }
        public ButtonState Mute8 { get; set; }

        /// <summary>
        /// Rec states, one per strip, are plain auto-properties like the Mute group.
        /// </summary>
        public ButtonState Rec1 { get; set; }
        public ButtonState Rec2 { get; set; }
        public ButtonState Rec3 { get; set; }
        public ButtonState Rec4 { get; set; }
        public ButtonState Rec5 { get; set; }
        public ButtonState Rec6 { get; set; }
        public ButtonState Rec7 { get; set; }
        public ButtonState Rec8 { get; set; }

        /// <summary>
        /// Select states, one per strip. Nothing in the MIDI handler above writes them.
        /// </summary>
        public ButtonState Select1 { get; set; }
        public ButtonState Select2 { get; set; }
        public ButtonState Select3 { get; set; }
        public ButtonState Select4 { get; set; }
        public ButtonState Select5 { get; set; }
        public ButtonState Select6 { get; set; }
        public ButtonState Select7 { get; set; }
        public ButtonState Select8 { get; set; }

        // Knobs
        public ButtonState FaderKnob1 { get; set; }
        /// <summary>
        /// FaderKnob states follow the same auto-property pattern as the Mute, Rec and Select
        /// groups.
        /// </summary>
        public ButtonState FaderKnob2 { get; set; }
        public ButtonState FaderKnob3 { get; set; }
        public ButtonState FaderKnob4 { get; set; }
        public ButtonState FaderKnob5 { get; set; }
        public ButtonState FaderKnob6 { get; set; }
        public ButtonState FaderKnob7 { get; set; }
        public ButtonState FaderKnob8 { get; set; }
        #endregion

        public void ParseMessage()
        {

        }

        
    }
    /// <summary>
    /// Tracks the transport unit. Incoming controller messages update the LedRingElement list
    /// instead of separate fields.
    /// </summary>
    public class D400T : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Same local-copy pattern as in D400E, but protected, so only this class and subclasses
        /// can raise the event.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private D400 Main;

        private bool _IsConnected;
        private string _DeviceVersion = "-";

        /// <summary>
        /// CreateRingList must run before the subscription. The handler calls Single on lsRings,
        /// which throws if no element has the requested InternalID.
        /// </summary>
        public D400T(D400 Main)
        {
            IsConnected = false;

            this.Main = Main;
            CreateRingList();
            Main.MidiMessageReceived += Main_MidiMessageReceived;
        }

        #region Variables
        /// <summary>
        /// Plain auto-property with no change notification. Nothing in this class writes to it.
        /// </summary>
        public int EncoderVolumeValue { get; set; }
        public bool IsConnected
        {
            get
            {
                return _IsConnected;
            }
            set
            {
                _IsConnected = value;
                OnPropertyChanged("IsConnected");
            }
        }
        public string DeviceVersion
        {
            get
            {
                return _DeviceVersion;
            }
            set
            {
                _DeviceVersion = value;
                OnPropertyChanged("DeviceVersion");
            }
        }

        #endregion

        #region Rings
        /// <summary>
        /// Filled by CreateRingList. The setter is public, and a list replaced from outside must
        /// still hold exactly one element per handled InternalID, or the receive handler's Single
        /// call throws.
        /// </summary>
        public ObservableCollection<LedRingElement> lsRings { get; set; }
        #endregion

        #region Buttons
        public ButtonState SkipBack { get; set; }
        public ButtonState SkipForward { get; set; }
        public ButtonState Loop { get; set; }
        public ButtonState Metronome { get; set; }

        public ButtonState Button1 { get; set; }
        public ButtonState Button2 { get; set; }
        public ButtonState Button3 { get; set; }
        public ButtonState Button4 { get; set; }
        public ButtonState Button5 { get; set; }
        public ButtonState Button6 { get; set; }
        public ButtonState Button7 { get; set; }
        public ButtonState Button8 { get; set; }

        public ButtonState EQShift { get; set; }
        public ButtonState Assignable1 { get; set; }
        public ButtonState Assignable2 { get; set; }
        public ButtonState Magic { get; set; }
        public ButtonState BankRight { get; set; }
        public ButtonState BankLeft { get; set; }
        public ButtonState Record { get; set; }
        public ButtonState Play { get; set; }
        public ButtonState Stop { get; set; }
        #endregion

        #region Funcs
        /// <summary>
        /// Reuses the existing collection when there is one and clears it, so bound views keep the
        /// same instance. It adds 26 elements, each with a distinct InternalID, which the Single
        /// lookups in the receive handler rely on. The order of the Add calls sets the display
        /// order, not the IDs.
        /// </summary>
        void CreateRingList()
        {
            if (lsRings == null)
                lsRings = new ObservableCollection<LedRingElement>();
            lsRings.Clear();
            lsRings.Add(new LedRingElement(3, Main) { ReadableName = "Vol", GroupeName = Texts.sMisc, HasLedRing = true, MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(4, Main) { ReadableName = $"Vol {Texts.sDown}", GroupeName = Texts.sMisc, CanBeEnabled = true, HasLedRing = true, MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(5, Main) { ReadableName = "Pan", GroupeName = Texts.sMisc, HasLedRing = true });
            lsRings.Add(new LedRingElement(6, Main) { ReadableName = $"Pan {Texts.sDown}", GroupeName = Texts.sMisc, CanBeEnabled = true, HasLedRing = true, MaybeNotAvailable = true });
            // Jog (1) and Shuttle (2) have no ring flag and no branch in the receive handler, so
            // their values only change through LedRingElement itself.
            lsRings.Add(new LedRingElement(1, Main) { ReadableName = "Jog", GroupeName = Texts.sMisc, MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(2, Main) { ReadableName = "Shuttle", GroupeName = Texts.sMisc, MaybeNotAvailable = true });

            // North encoders use IDs 16–19 and South encoders use 32–35. All eight are updated
            // from controller messages with the same number in Data1.
            lsRings.Add(new LedRingElement(16, Main) { ReadableName = $"1 / North {Texts.sUp}", GroupeName = "Assignable North", HasLedRing = true });
            lsRings.Add(new LedRingElement(17, Main) { ReadableName = $"2 / North {Texts.sDown}", GroupeName = "Assignable North", CanBeEnabled = true, HasLedRing = true, MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(18, Main) { ReadableName = "3", GroupeName = "Assignable North", HasLedRing = true, MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(19, Main) { ReadableName = "4", GroupeName = "Assignable North", HasLedRing = true, MaybeNotAvailable = true });

            lsRings.Add(new LedRingElement(32, Main) { ReadableName = $"5 / South {Texts.sUp}", GroupeName = "Assignable South", HasLedRing = true });
            lsRings.Add(new LedRingElement(33, Main) { ReadableName = $"6 / South {Texts.sDown}", GroupeName = "Assignable South", CanBeEnabled = true, HasLedRing = true, MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(34, Main) { ReadableName = "7", GroupeName = "Assignable South", HasLedRing = true, MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(35, Main) { ReadableName = "8", GroupeName = "Assignable South", HasLedRing = true, MaybeNotAvailable = true });

            // Frequency rings take even IDs 48–54 and gain rings take odd IDs 49–55, so each pair
            // is adjacent in ID but listed in separate blocks. None of the EQ IDs 48–59 has a
            // branch in the receive handler.
            lsRings.Add(new LedRingElement(48, Main) { ReadableName = $"Freq 1 / 1 {Texts.sUp}", GroupeName = "EQ" });
            lsRings.Add(new LedRingElement(50, Main) { ReadableName = $"Freq 2 / 2 {Texts.sUp}", GroupeName = "EQ" });
            lsRings.Add(new LedRingElement(52, Main) { ReadableName = $"Freq 3 / 3 {Texts.sUp}", GroupeName = "EQ" });
            lsRings.Add(new LedRingElement(54, Main) { ReadableName = $"Freq 4 / 4 {Texts.sUp}", GroupeName = "EQ" });

            lsRings.Add(new LedRingElement(49, Main) { ReadableName = $"Gain 1 / 1 {Texts.sDown}", GroupeName = "EQ", CanBeEnabled = true, MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(51, Main) { ReadableName = $"Gain 2 / 2 {Texts.sDown}", GroupeName = "EQ", CanBeEnabled = true, MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(53, Main) { ReadableName = $"Gain 3 / 3 {Texts.sDown}", GroupeName = "EQ", CanBeEnabled = true, MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(55, Main) { ReadableName = $"Gain 4 / 4 {Texts.sDown}", GroupeName = "EQ", CanBeEnabled = true, MaybeNotAvailable = true });

            lsRings.Add(new LedRingElement(56, Main) { ReadableName = "Width 1", GroupeName = "EQ", MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(57, Main) { ReadableName = "Width 2", GroupeName = "EQ", MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(58, Main) { ReadableName = "Width 3", GroupeName = "EQ", MaybeNotAvailable = true });
            lsRings.Add(new LedRingElement(59, Main) { ReadableName = "Width 4", GroupeName = "EQ", MaybeNotAvailable = true });
        }
        
        #endregion

        #region NoteOn/Sysex Messages-Area
        /// <summary>
        /// Unlike D400E, this handler does no cable filtering, so controller messages from any
        /// cable are applied. Only Data1 values 3–6, 16–19 and 32–35 are handled. Each one adds
        /// whatever Funcs.DecodeEncoder returns for Data2 to the ring with the same InternalID. Any
        /// other controller number, and every other message type, is ignored.
        /// </summary>
        private void Main_MidiMessageReceived(MidiMessage msg)
        {
            if (msg.Type == MidiMessageType.Controller)
            {
                if (msg.Data1 == 3)
                {
                    // Single throws if the list has no element or more than one element with this
                    // ID, which CreateRingList rules out unless lsRings is replaced later.
                    lsRings.Single(x => x.InternalID == 3).CurrentValue += Funcs.DecodeEncoder(msg.Data2);
                }
                else if (msg.Data1 == 4)
                {
                    lsRings.Single(x => x.InternalID == 4).CurrentValue += Funcs.DecodeEncoder(msg.Data2);
                }
                else if (msg.Data1 == 5)
                {
                    lsRings.Single(x => x.InternalID == 5).CurrentValue += Funcs.DecodeEncoder(msg.Data2);
                }
                else if (msg.Data1 == 6)
                {
                    lsRings.Single(x => x.InternalID == 6).CurrentValue += Funcs.DecodeEncoder(msg.Data2);
                }
                else if (msg.Data1 == 16)
                {
                    lsRings.Single(x => x.InternalID == 16).CurrentValue += Funcs.DecodeEncoder(msg.Data2);
                }
                else if (msg.Data1 == 17)
                {
                    lsRings.Single(x => x.InternalID == 17).CurrentValue += Funcs.DecodeEncoder(msg.Data2);
                }
                else if (msg.Data1 == 18)
                {
                    lsRings.Single(x => x.InternalID == 18).CurrentValue += Funcs.DecodeEncoder(msg.Data2);
                }
                else if (msg.Data1 == 19)
                {
                    lsRings.Single(x => x.InternalID == 19).CurrentValue += Funcs.DecodeEncoder(msg.Data2);
                }
                else if (msg.Data1 == 32)
                {
                    lsRings.Single(x => x.InternalID == 32).CurrentValue += Funcs.DecodeEncoder(msg.Data2);
                }
                else if (msg.Data1 == 33)
                {
                    lsRings.Single(x => x.InternalID == 33).CurrentValue += Funcs.DecodeEncoder(msg.Data2);
                }
                else if (msg.Data1 == 34)
                {
                    lsRings.Single(x => x.InternalID == 34).CurrentValue += Funcs.DecodeEncoder(msg.Data2);
                }
                else if (msg.Data1 == 35)
                {
                    lsRings.Single(x => x.InternalID == 35).CurrentValue += Funcs.DecodeEncoder(msg.Data2);
                }
            }
        }
        #endregion
        
    }
}
