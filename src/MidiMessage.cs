/*
 * Holds one MIDI message with its direction, channel, cable, two data values, type and optional
 * SysEx bytes, stamped with the local time at creation.
 */
using System;

namespace DradeTia {
	public class MidiMessage {
		public MidiMessage() {
			this.Channel = 0;
			this.Cable = 0;
			// Data values start at -1, outside the 0–127 data range.
			this.Data1 = -1;
			this.Data2 = -1;
			this.TimeStamp = DateTime.Now;
		}

		public DateTime TimeStamp { get; set; }
		public bool IsIncoming { get; set; }
		public int Channel { get; set; }
		public int Cable { get; set; }
		public int Data1 { get; set; }
		public int Data2 { get; set; }
		public MidiMessageType Type { get; set; }
		public byte[] SysExData { get; set; }

		/// <summary>
		/// Names five types and returns an empty string for any other; the setter discards assigned
		/// values.
		/// </summary>
		public string TypeSting {
			get {
				switch (this.Type) {
					case MidiMessageType.NoteOn:
						return "NoteOn";
					case MidiMessageType.NoteOff:
						return "NoteOff";
					case MidiMessageType.PitchBend:
						return "PitchBend";
					case MidiMessageType.Controller:
						return "Controller";
					case MidiMessageType.SysEx:
						return "SysEx";
					default:
						return "";
				}
			}
			set { }
		}
	}
}
