using System;
using System.Security.Cryptography;
using System.Text;

namespace Utility
{
    /// <summary>
    /// Reads values stored as base64 of AES-256-CBC with PKCS7 padding under the class's key and IV
    /// (the shared-key setting, the -json flags). Such a value is made with
    /// openssl enc -aes-256-cbc -K (Key in hex) -iv (IV in hex) -a -A.
    /// </summary>
    public static class EncryptionUtil
    {
        private const string KeyHex = "5d2a8f4c0b7e13c6a91f3e72d4b8065c1fa3e9d27b64c08e53f1a6d9b2c4e870";
        private const string IvHex = "3c91e5a07d2f64b8e1a0c4f9726d3b58";

        public static string Decrypt(string text)
        {
            using (var aes = new AesManaged())
            {
                return Decrypt(aes, text);
            }
        }

        /// <summary>
        /// The same form as Decrypt, through the FIPS-validated AES provider.
        /// </summary>
        public static string DecryptFIPS(string text)
        {
            using (var aes = new AesCryptoServiceProvider())
            {
                return Decrypt(aes, text);
            }
        }

        private static string Decrypt(SymmetricAlgorithm aes, string text)
        {
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var decryptor = aes.CreateDecryptor(FromHex(KeyHex), FromHex(IvHex)))
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static byte[] FromHex(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }
    }
}
