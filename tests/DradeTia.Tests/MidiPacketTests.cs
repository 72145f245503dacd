using DradeTia;
using Xunit;

namespace DradeTia.Tests
{
    public class MidiPacketTests
    {
        [Fact]
        public void NoteOnAndPitchBendBecomeFiveByteHidPackets()
        {
            // A strip light as D400E.ToggleKnobsLeftsIsOn sends it: note 189, on, channel 0,
            // cable 3.
            ComMessage light = new ComMessage() { MidiMsg = new MidiMessage() { Type = MidiMessageType.NoteOn, Channel = 0, Cable = 3, Data1 = 189, Data2 = 1 } };
            // Fader 3 at 2048 as D400.SendMessage splits 2048 * 4 = 8192 into LSB 0 and MSB 64.
            ComMessage fader = new ComMessage() { MidiMsg = new MidiMessage() { Type = MidiMessageType.PitchBend, Channel = 2, Cable = 1, Data1 = 8192 & 0x7F, Data2 = 8192 >> 7 } };

            Assert.Equal(new byte[] { 0x04, 3, 0x90, 189, 1 }, light.Data);
            Assert.Equal(new byte[] { 0x04, 1, 0xE2, 0, 64 }, fader.Data);
        }

        [Fact]
        public void ReceivedPacketSplitsBackIntoTypeAndChannel()
        {
            // D400.ActOnMessageReceivedHID reads byte 2 with GetMSB for the type and GetLSB for
            // the channel.
            byte[] data = new ComMessage() { MidiMsg = new MidiMessage() { Type = MidiMessageType.Controller, Channel = 15, Data1 = 3, Data2 = 66 } }.Data;

            Assert.Equal(MidiMessageType.Controller, (MidiMessageType)Funcs.GetMSB(data[2]));
            Assert.Equal(15, Funcs.GetLSB(data[2]));
        }
    }
}
