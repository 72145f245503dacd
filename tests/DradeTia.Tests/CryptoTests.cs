/*
 * Checks that Crypto round-trips firmware-style text, that CompareHashes treats a hash with its
 * dashes removed and lower-cased as equal to the original, and that bad cipher text throws.
 */
using System;
using DradeTia;
using Xunit;

namespace DradeTia.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void FirmwareTextSurvivesEncryptionAndItsHashIsChecked()
        {
            string text = "D400 Firmware\r\n1.0\r\nFirmware Version: 2.3\r\n\r\n-\r\n";

            string cipher = Crypto.EncryptString(text);

            Assert.NotEqual(text, cipher);
            Assert.Equal(text, Crypto.DecryptString(cipher));
            string hash = Crypto.GetMD5Hash(text);
            Assert.True(Crypto.CompareHashes(hash.Replace("-", "").ToLower(), hash));
            Assert.False(Crypto.CompareHashes(hash, Crypto.GetMD5Hash(text + "-")));
        }

        [Fact]
        public void TextThatIsNoCipherThrows()
        {
            // FirmwareUpdateDialog.LoadFirmwareFile turns both into its damaged-file message.
            Assert.Throws<FormatException>(() => Crypto.DecryptString("not base64!"));
            // Sixteen zero bytes are valid Base64, so this failure comes from decryption itself
            // rather than from decoding.
            Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => Crypto.DecryptString(Convert.ToBase64String(new byte[16])));
        }
    }
}
