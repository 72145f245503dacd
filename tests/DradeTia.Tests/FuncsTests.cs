using DradeTia;
using Xunit;

namespace DradeTia.Tests
{
    public class FuncsTests
    {
        [Fact]
        public void EncoderTurnBelow64IsUpAndFrom64IsDown()
        {
            Assert.Equal(3, Funcs.DecodeEncoder(3));
            Assert.Equal(63, Funcs.DecodeEncoder(63));
            Assert.Equal(0, Funcs.DecodeEncoder(64));
            Assert.Equal(-2, Funcs.DecodeEncoder(66));
            Assert.Equal(-63, Funcs.DecodeEncoder(127));
        }

        [Fact]
        public void SetBitChangesOnlyThatBit()
        {
            // Bit 4 of a key's options byte is its double-click flag, beside the type in bits 0-3.
            byte options = Funcs.SetBit(0x0B, 4, true);

            Assert.Equal(0x1B, options);
            Assert.True(Funcs.GetBit(options, 4));
            Assert.Equal(0x0B, Funcs.SetBit(options, 4, false));
        }

        [Fact]
        public void OutOfRangeValuesFallBackOrClamp()
        {
            // KeyElement turns a stored byte outside 0..128 into 128 (none); a ring value is
            // clamped to 0..127.
            Assert.Equal(128, Funcs.IsInRange(200, 0, 128, 128));
            Assert.Equal(0, Funcs.IsInRange(0, 0, 128, 128));
            Assert.Equal(127, Funcs.ValueToMidiBoundaries(130));
            Assert.Equal(0, Funcs.ValueToMidiBoundaries(-5));
        }
    }
}
