/*
 * Models one control element of a D400 as a bindable object. LoadOptionsFromRaw fills in its
 * encoder send mode, ring LED mode and enabled flag from a raw byte array, choosing offsets by
 * InternalID, and those setters only raise PropertyChanged. Assigning CurrentValue instead bounds
 * the value with Funcs.ValueToMidiBoundaries. When the result differs from the last value sent, it
 * notifies and sends a controller message for InternalID through the owning D400.
 */
using System.ComponentModel;

namespace DradeTia
{
    public class LedRingElement : INotifyPropertyChanged
    {
        public int RawPosKnob;
        public int RawPosKnobOptions;
        public int RawPosLED;
        private D400 Main;

        /// <summary>
        /// Last bounded value sent to the device; starting at -1 lets the first assignment through
        /// unless the bounded value is itself -1.
        /// </summary>
        private int OldSentVal = -1;

        private int _CurrentValue;

        private RingLedMode _CurrentRingMode = RingLedMode.NormalHalfStep;
        private EncoderSendMode _CurrentEncoderSendMode = EncoderSendMode.Normal;

        private bool? _IsEnabled = false;

        public LedRingElement()
        {

        }

        public LedRingElement(byte InternalID, D400 Main)
        {
            this.Main = Main;
            this.InternalID = InternalID;
        }

        public void LoadOptionsFromRaw(byte[] rawData)
        {
            // The send mode sits in the top three bits of the byte at InternalID + 0x200; for
            // example 0x65 gives (0x60 >> 5) = 3, and any result other than 2 or 3 becomes Normal.
            CurrentEncoderSendMode = ConvertToEncoderSendMode((byte)((rawData[this.InternalID + 0x200] & 0xE0) >> 5));
            switch (this.InternalID)
            {
                // Potis
                case 0x3:
                case 0x4:
                case 0x5:
                case 0x6:
                    // Pots 3 to 6 read the low nibble at InternalID + 0x3DD, so ID 3 uses byte
                    // 0x3E0 and ID 6 uses byte 0x3E3.
                    CurrentRingMode = ConvertToRingMode((byte)(rawData[this.InternalID + 0x3C0 - 0x3 + 0x20] & 0x0F));
                    break;
                // Enkoder
                case 0x10:
                case 0x11:
                case 0x12:
                case 0x13:
                case 0x20:
                case 0x21:
                case 0x22:
                case 0x23:
                    // Encoders read at InternalID + 0x3B0: IDs 0x10–0x13 map to bytes 0x3C0–0x3C3
                    // and 0x20–0x23 to 0x3D0–0x3D3; any other ID keeps its current ring mode.
                    CurrentRingMode = ConvertToRingMode((byte)(rawData[this.InternalID + 0x3C0 - 0x10] & 0x0F));
                    break;
            }

            // Eight IDs take their enabled flag from one bit each of byte 22; 0x32, 0x34, 0x36 and
            // every other ID leave IsEnabled unchanged.
            switch (this.InternalID)
            {
                case 0x4:
                    IsEnabled = Funcs.GetBit(rawData[22], 4);
                    break;
                case 0x6:
                    IsEnabled = Funcs.GetBit(rawData[22], 5);
                    break;
                case 0x11:
                    IsEnabled = Funcs.GetBit(rawData[22], 6);
                    break;
                case 0x21:
                    IsEnabled = Funcs.GetBit(rawData[22], 7);
                    break;

                case 0x31:
                    IsEnabled = Funcs.GetBit(rawData[22], 0);
                    break;
                case 0x33:
                    IsEnabled = Funcs.GetBit(rawData[22], 1);
                    break;
                case 0x35:
                    IsEnabled = Funcs.GetBit(rawData[22], 2);
                    break;
                case 0x37:
                    IsEnabled = Funcs.GetBit(rawData[22], 3);
                    break;

                case 0x32:
                case 0x34:
                case 0x36:
                    break;
            }
        }

        private RingLedMode ConvertToRingMode(byte b)
        {
            // Nibbles 1 to 4 are cast straight to the enum; 0 and 5 to 15 fall back to
            // NormalHalfStep.
            switch (b)
            {
                case 0x01:
                case 0x02:
                case 0x03:
                case 0x04:
                    return (RingLedMode)b;
                default:
                    return RingLedMode.NormalHalfStep;
            }
        }

        private EncoderSendMode ConvertToEncoderSendMode(byte b)
        {
            // Of the eight possible three-bit values, only 2 and 3 are kept; the rest become
            // Normal.
            switch (b)
            {
                case 0x02:
                    return (EncoderSendMode)b;
                case 0x03:
                    return (EncoderSendMode)b;
                default:
                    return EncoderSendMode.Normal;
            }
        }

        public byte InternalID { get; set; }

        public int CurrentValue
        {
            get { return _CurrentValue; }
            set
            {
                _CurrentValue = Funcs.ValueToMidiBoundaries(value);

                // The bounded value is stored even when it is unchanged, but notifying and sending
                // happen only when it differs from the last value sent, so repeated assignments
                // cause no traffic.
                if (this.OldSentVal == this._CurrentValue) return;
                this.OldSentVal = this._CurrentValue;

                OnPropertyChanged("CurrentValue");
                // Main is set only by the two-argument constructor, so assigning a new value here
                // needs an instance built that way.
                Main.SendMessage(MidiMessageType.Controller, this.InternalID, this._CurrentValue);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public RingLedMode CurrentRingMode
        {
            get
            {
                return _CurrentRingMode;
            }
            set
            {
                // Unlike CurrentValue, this setter notifies on every assignment, even of the same
                // value, and sends nothing to the device.
                _CurrentRingMode = value;
                OnPropertyChanged("CurrentRingMode");
            }
        }

        public EncoderSendMode CurrentEncoderSendMode
        {
            get
            {
                return _CurrentEncoderSendMode;
            }
            set
            {
                _CurrentEncoderSendMode = value;
                OnPropertyChanged("CurrentEncoderSendMode");
            }
        }

        public bool HasLedRing
        {
            get;
            set;
        }
        public string ReadableName { get; set; }
        public string GroupeName { get; set; }
        public bool MaybeNotAvailable { get; set; }
        public bool CanBeEnabled { get; set; }

        /// <summary>
        /// Precident: AUS
        /// </summary>
        public bool? IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
    }
}
