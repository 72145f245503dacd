using DradeTia;
using Xunit;

namespace DradeTia.Tests
{
    public class PresetElementTests
    {
        [Fact]
        public void RenameReadsBackBlankIsNoneAndTooLongIsRefused()
        {
            PresetElement preset = new PresetElement() { ID = 4 };

            Assert.True(preset.SetName("Mix A"));
            Assert.Equal("Mix A", preset.Name);
            Assert.Equal(60, preset.EncodedName.Length);

            // 31 characters are 62 bytes of UTF-16, over the 60-byte field.
            Assert.False(preset.SetName(new string('x', 31)));
            Assert.Equal("Mix A", preset.Name);

            Assert.True(preset.SetName("   "));
            Assert.Null(preset.Name);
        }

        [Fact]
        public void ShorterNameLeavesNothingOfTheLongerOne()
        {
            PresetElement preset = new PresetElement();
            preset.SetName("Orchestra");

            preset.SetName("Or");

            Assert.Equal("Or", preset.Name);
            Assert.All(preset.EncodedName[4..], b => Assert.Equal(0xFF, b));
        }

        [Fact]
        public void FullFieldAndCharacterWithFFHighByteReadBack()
        {
            PresetElement preset = new PresetElement();

            // 30 characters fill all 60 bytes, leaving no room for the end marker.
            string full = new string('y', 30);
            Assert.True(preset.SetName(full));
            Assert.Equal(full, preset.Name);

            // Fullwidth A is U+FF21, bytes 21 FF: with the padding it makes an FF FF pair at an odd offset.
            Assert.True(preset.SetName("B\uFF21"));
            Assert.Equal("B\uFF21", preset.Name);
        }
    }
}
