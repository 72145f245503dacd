/*
 * Pairs a display name with a MIDI message type and code, defaulting to NoteOn.
 */
namespace DradeTia {
	public class MackieKey {
		public string DisplayName { get; set; }
		public MidiMessageTypeKnob CorrespondingMidiMessageType = MidiMessageTypeKnob.NoteOn;
		public byte CorrespondingMidiCode;

		public MackieKey() {

		}
	}
}
