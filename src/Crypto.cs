/*
 * Provides a pair of string ciphers and MD5 helpers. EncryptString encodes text as UTF-16,
 * encrypts it with Rijndael under a key and IV derived from a fixed passphrase and salt, and
 * returns Base64. DecryptString reverses each step using the same derivation. The hash helpers
 * return MD5 as hyphenated hex, and CompareHashes compares two such strings while ignoring
 * hyphens, spaces and case.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace DradeTia
{
    class Crypto
    {
        #region RijndaelEncryption

        private static byte[] EncryptString(byte[] clearText, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearText, 0, clearText.Length);
            // Closing the CryptoStream flushes the final padded block into ms, so ToArray must
            // come after it.
            cs.Close();
            return ms.ToArray();
        }

        public static string EncryptString(string clearText)
        {
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
            // This PasswordDeriveBytes instance yields the 32-byte key first and the 16-byte IV
            // next; DecryptString requests them in the same order to get matching values.
            PasswordDeriveBytes pdb = new PasswordDeriveBytes("PASSWORD_PLACEHOLDER", new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            return Convert.ToBase64String(EncryptString(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16)));
        }

        private static byte[] DecryptString(byte[] cipherData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            return ms.ToArray();
        }

        public static string DecryptString(string cipherText)
        {
            // Input that is not valid Base64 throws FormatException.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes("PASSWORD_PLACEHOLDER", new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            byte[] decryptedData = DecryptString(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            return Encoding.Unicode.GetString(decryptedData);
        }

        #endregion RijndaelEncryption
        #region MD5Encryption
        public static string GetMD5Hash(string txt)
        {
            // Null, empty or whitespace-only text returns an empty string instead of a hash.
            if(string.IsNullOrWhiteSpace(txt))
            {
                return string.Empty;
            }
            MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
            // The bytes come from Encoding.Default, not from the UTF-16 encoding the ciphers use.
            byte[] bs = System.Text.Encoding.Default.GetBytes(txt);
            return BitConverter.ToString(x.ComputeHash(bs));
        }

        public static bool CompareHashes(string txt1, string txt2)
        {
            // For example, "AB-CD" and "ab cd" both become "abcd". Both arguments must be
            // non-null.
            txt1 = txt1.Replace("-", "").Replace(" ", "").ToLower();
            txt2 = txt2.Replace("-", "").Replace(" ", "").ToLower();
            return (txt1 == txt2);
        }

        public static string GetMD5Hash(byte[] data)
        {
            // Only null returns an empty string; an empty array is hashed normally.
            if (data == null)
            {
                return string.Empty;
            }
            MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
            return BitConverter.ToString(x.ComputeHash(data));
        }

        #endregion MD5Encryption
    }
}
