using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BRIRENEX.Mobile.Core.Helpers
{
    /// <summary>
    /// AES-256 (CBC, PKCS7) with the key passed in. The cipher text is Base64 of a random IV
    /// followed by the encrypted bytes, so the same text encrypts differently each time.
    /// </summary>
    public class CryptoHelper
    {
        public string AESEncryption(string plainText, string key, bool useHashing)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = KeyBytes(key, useHashing);
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                        crypto.Write(bytes, 0, bytes.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public string AESDecryption(string cipherText, string key, bool useHashing)
        {
            var data = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                aes.Key = KeyBytes(key, useHashing);
                aes.IV = data.AsSpan(0, 16).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        /// <summary>
        /// Hashing turns any key into 32 bytes; otherwise the key's UTF-8 bytes are padded with
        /// zeros or cut to 32.
        /// </summary>
        private static byte[] KeyBytes(string key, bool useHashing)
        {
            var bytes = Encoding.UTF8.GetBytes(key);
            if (useHashing)
                return SHA256.HashData(bytes);
            Array.Resize(ref bytes, 32);
            return bytes;
        }
    }
}
