/*
 * Models one key or encoder of a controller setup held in a flat byte array. The constructors
 * derive the array offsets from InternalID and read the message type, MIDI number and LED
 * assignment from the array. Each MIDI number is mirrored by a MidiListElement taken from a
 * per-instance list numbered 0–128, and it is that element whose change is announced.
 * UpdateMackieKeys matches the current number and type against KnobDialog.lsMackieKeys, and
 * assigning a MackieKey writes its type and code back into the key.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DradeTia {
	public class KeyElement : INotifyPropertyChanged {

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) {
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// 128 is one past the MIDI data range 0–127 and is the starting value of both numbers.
		/// </summary>
		private byte _KnobValue = 128;
		private byte _LEDValue = 128;
		private MidiListElement _KnobValueDmy, _LEDValueDmy;
		private MackieKey _MackieKeyButton, _MackieKeyLed;
		private bool _DisplayMidiKeys = true;
		private MidiMessageTypeKnob _MessageType, _MessageTypeLED;
		private bool _HasError = false;


		/// <summary>
		/// Offsets into the raw array for this key's MIDI number, its option byte and its LED
		/// entry.
		/// </summary>
		public int RawPosKnob;
		public int RawPosKnobOptions;
		public int RawPosLED;

		public KeyElement() {
		}

		// Constructor for a Key without a LED
		public KeyElement(byte[] rawData, byte InternalID, bool IsEncoder = false) {
			// Both lists must exist before KnobValue or LEDValue is set, because their setters
			// search them with First.
			this.MidiValListKnob = GetMidiValueList();
			this.MidiValListLed = GetMidiValueList();
			// Encoders use offsets 448 and 512, while other keys split at ID 128: ID 5 gives knob
			// 325 and options 709, and ID 130 gives knob 578 and options 594.
			if (IsEncoder) {
				this.RawPosKnob = InternalID + 448;
				this.RawPosKnobOptions = InternalID + 512;
			} else {
				if (InternalID < 128) {
					this.RawPosKnob = InternalID + 320;
					this.RawPosKnobOptions = InternalID + 704;
				} else {
					this.RawPosKnob = InternalID + 576 - 128;
					this.RawPosKnobOptions = InternalID + 592 - 128;
				}
			}

			this.InternalID = InternalID;
			this.HasLED = false;
			this.HasKnob = true;

			// The option byte supplies both the message type, through
			// ConvertToMidiMessageTypeKnob, and bit 4 for IsDoubleClickEnabled.
			this.MessageType = this.ConvertToMidiMessageTypeKnob(Funcs.GetLSB(rawData[RawPosKnobOptions]));
			this.KnobValue = rawData[RawPosKnob];
			this.IsDoubleClickEnabled = Funcs.GetBit(rawData[RawPosKnobOptions], 4);

		}

		// Constructor for a Key WITH a LED
		public KeyElement(byte[] rawData, byte InternalID, int RawPosLED, bool IsEncoder = false) {
			this.MidiValListKnob = GetMidiValueList();
			this.MidiValListLed = GetMidiValueList();
			if (IsEncoder) {
				this.RawPosKnob = InternalID + 448;
				this.RawPosKnobOptions = InternalID + 512;
			} else {
				if (InternalID < 128) {
					this.RawPosKnob = InternalID + 320;
					this.RawPosKnobOptions = InternalID + 704;
				} else {
					this.RawPosKnob = InternalID + 576 - 128;
					this.RawPosKnobOptions = InternalID + 592 - 128;
				}
			}

			this.RawPosLED = RawPosLED;
			this.InternalID = InternalID;

			// Both numbers start at 128, so a key whose LED is found in no table keeps that value;
			// KnobValue is read again from the array further down.
			this.LEDValue = 128;
			this.KnobValue = 128;

			this.MessageTypeLED = MidiMessageTypeKnob.NoteOn;
			// Searches three 128-byte tables at offsets 64, 192 and 832 for an entry equal to
			// RawPosLED. The index k becomes the LED number and the table gives the type, so
			// rawData[84] == RawPosLED yields LEDValue 20 with NoteOn. Lower k wins, and at equal
			// k NoteOn is tried before NoteOff before Controller.
			for (byte k = 0; k < 128; k++) {
				if (rawData[k + 64] == RawPosLED) {
					this.LEDValue = k;
					this.MessageTypeLED = MidiMessageTypeKnob.NoteOn;
					break;
				}
				if (rawData[k + 192] == RawPosLED) {
					this.LEDValue = k;
					this.MessageTypeLED = MidiMessageTypeKnob.NoteOff;
					break;
				}
				if (rawData[k + 832] == RawPosLED) {
					this.LEDValue = k;
					this.MessageTypeLED = MidiMessageTypeKnob.Controller;
					break;
				}
			}


			this.HasLED = true;
			this.HasKnob = true;

			this.MessageType = this.ConvertToMidiMessageTypeKnob(Funcs.GetLSB(rawData[RawPosKnobOptions]));
			this.KnobValue = rawData[RawPosKnob];
			this.IsDoubleClickEnabled = Funcs.GetBit(rawData[RawPosKnobOptions], 4);
		}


		public List<MidiListElement> MidiValListKnob { get; set; }
		public List<MidiListElement> MidiValListLed { get; set; }

		/// <summary>
		/// One entry per value 0 to 128 inclusive. Each KeyElement builds its own lists, so brushes
		/// set on one key's entries leave other keys alone.
		/// </summary>
		private static List<MidiListElement> GetMidiValueList() {
			var ls = new List<MidiListElement>();
			for (byte i = 0; i < 129; i++) {
				ls.Add(new MidiListElement(i));
			}

			return ls;

		}

		/// <summary>
		/// Maps the MIDI status nibble: 8 is note off, 9 is note on and 11 is control change. 10
		/// (polyphonic aftertouch) and any other value fall back to NoteOn.
		/// </summary>
		private MidiMessageTypeKnob ConvertToMidiMessageTypeKnob(byte b) {
			switch (b) {
				case 8:
					return MidiMessageTypeKnob.NoteOff;
				case 9:
					return MidiMessageTypeKnob.NoteOn;
				case 10:
					return MidiMessageTypeKnob.NoteOn;
				case 11:
					return MidiMessageTypeKnob.Controller;
				default:
					return MidiMessageTypeKnob.NoteOn;
			}
		}

		public byte InternalID { get; set; }

		public byte KnobValue {
			get { return this._KnobValue; }
			set {
				// First throws if no entry carries this number, so the stored value must end up in
				// 0–128. Only the KnobValueDmy change raises an event.
				this._KnobValue = (byte) Funcs.IsInRange(value, 0, 128, 128);
				this.KnobValueDmy = this.MidiValListKnob.First(x => x.No == this._KnobValue);

			}
		}

		public MidiListElement KnobValueDmy {
			get { return this._KnobValueDmy; }
			set {
				this._KnobValueDmy = value;
				// Copies the chosen entry's number back, so a selection made through the list also
				// updates KnobValue.
				this._KnobValue = value.No;
				this.OnPropertyChanged("KnobValueDmy");
			}
		}

		public byte LEDValue {
			get { return this._LEDValue; }
			set {
				this.HasError = false;
				this._LEDValue = (byte) Funcs.IsInRange(value, 0, 128, 128);
				this.LEDValueDmy = this.MidiValListLed.First(x => x.No == this._LEDValue);
			}
		}

		public MidiListElement LEDValueDmy {
			get { return this._LEDValueDmy; }
			set {
				this._LEDValueDmy = value;
				this._LEDValue = value.No;
				this.OnPropertyChanged("LEDValueDmy");
			}
		}

		public void UpdateMackieKeys() {
			// Number and message type must both match; otherwise the entry at index 1 of the list
			// is used. The backing fields are assigned directly so that the MackieKeyButton and
			// MackieKeyLed setters do not write a code back into the numbers and types.
			if (KnobDialog.lsMackieKeys.Any(x => x.CorrespondingMidiCode == this.KnobValue && x.CorrespondingMidiMessageType == this.MessageType)) {
				this._MackieKeyButton = KnobDialog.lsMackieKeys.First(x => x.CorrespondingMidiCode == this.KnobValue && x.CorrespondingMidiMessageType == this.MessageType);
			} else {
				this._MackieKeyButton = KnobDialog.lsMackieKeys[1];
			}
			this.OnPropertyChanged("MackieKeyButton");


			if (KnobDialog.lsMackieKeys.Any(x => x.CorrespondingMidiCode == this.LEDValue && x.CorrespondingMidiMessageType == this.MessageTypeLED)) {
				this._MackieKeyLed = KnobDialog.lsMackieKeys.First(x => x.CorrespondingMidiCode == this.LEDValue && x.CorrespondingMidiMessageType == this.MessageTypeLED);
			} else {
				this._MackieKeyLed = KnobDialog.lsMackieKeys[1];
			}
			this.OnPropertyChanged("MackieKeyLed");

		}

		public MackieKey MackieKeyButton {
			get { return this._MackieKeyButton; }
			set {
				this.HasError = false;
				this._MackieKeyButton = value;
				// Codes 0–128 overwrite the message type and number, while a key with code 129 or
				// above is stored without changing them.
				if (value.CorrespondingMidiCode < 129) {
					this.MessageType = value.CorrespondingMidiMessageType;
					this.KnobValue = value.CorrespondingMidiCode;
				}
				this.OnPropertyChanged("MackieKeyButton");

			}
		}

		public MackieKey MackieKeyLed {
			get { return this._MackieKeyLed; }
			set {
				this.HasError = false;
				this._MackieKeyLed = value;
				// Same rule as MackieKeyButton, applied to the LED type and number.
				if (value.CorrespondingMidiCode < 129) {
					this.MessageTypeLED = value.CorrespondingMidiMessageType;
					this.LEDValue = value.CorrespondingMidiCode;
				}

				this.OnPropertyChanged("MackieKeyLed");
			}
		}

		public bool DisplayMidiKeys {
			get { return this._DisplayMidiKeys; }
			set {
				this._DisplayMidiKeys = value;
				this.OnPropertyChanged("DisplayMidiKeys");
			}
		}

		public MidiMessageTypeKnob MessageType {
			get { return this._MessageType; }
			set {
				this._MessageType = value;
				this.OnPropertyChanged("MessageType");
			}
		}

		public MidiMessageTypeKnob MessageTypeLED {
			get { return this._MessageTypeLED; }
			set {
				this._MessageTypeLED = value;
				this.OnPropertyChanged("MessageTypeLED");
			}
		}

		public string ReadableName { get; set; }
		public string GroupeName { get; set; }
		public bool HasLED { get; set; }
		public bool HasKnob { get; set; }
		public bool IsDoubleClick { get; set; }
		public bool? IsDoubleClickEnabled { get; set; }
		public bool MaybeNotAvailable { get; set; }

		public bool HasError {
			get { return this._HasError; }
			set {
				this._HasError = value;
				this.OnPropertyChanged("HasError");
			}
		}

	}
}
