/*
 * Holds one HID report sent to or received from the device, stamped with its creation time and a
 * process-wide sequence number. Assigning a MIDI message also rebuilds Data as that message's
 * five-byte frame.
 */
using System;

namespace DradeTia
{
    public class ComMessage
    {
        private DateTime _TimeStamp;
        private MidiMessage _MidiMsg;

        private static long MessageCount = 0;

        public long MsgCount;

        public ComMessage()
        {
            TimeStamp = DateTime.Now;
            IsIncoming = false;
            MsgCount = MessageCount++;
        }

        public DateTime TimeStamp { get { return _TimeStamp; } set { _TimeStamp = value; } }

        public byte[] Data { get; set; }

        public bool IsIncoming { get; set; }

        public MidiMessage MidiMsg
        {
            get
            {
                return _MidiMsg;
            }
            set
            {
                _MidiMsg = value;
                // Byte 2 is type << 4 | channel, so type 9 on channel 2 gives 0x92.
                Data = new byte[] { 0x04, (byte)MidiMsg.Cable, (byte)(((byte)MidiMsg.Type << 4) | MidiMsg.Channel), (byte)MidiMsg.Data1, (byte)MidiMsg.Data2 };
            }
        }
    }
}
