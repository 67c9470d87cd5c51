using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// AES (256-bit, CBC, PKCS7) of text. The key is the SHA-256 of the key text; each message gets
    /// a fresh IV, written before the cipher text, and the whole is Base64.
    /// </summary>
    public class SimpleAES
    {
        private readonly byte[] _key;

        public SimpleAES(string key)
        {
            using (var sha = SHA256.Create())
            {
                _key = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
            }
        }

        public string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>
        /// Throws (FormatException, CryptographicException) when the text was not made by Encrypt
        /// with the same key.
        /// </summary>
        public string Decrypt(string cipherText)
        {
            var data = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                var iv = new byte[aes.BlockSize / 8];
                if (data.Length < iv.Length)
                {
                    throw new CryptographicException("The text is too short to hold a message.");
                }
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
