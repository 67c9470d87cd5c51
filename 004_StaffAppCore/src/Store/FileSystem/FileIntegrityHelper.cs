/*
 * Computes and compares SHA-256 hashes of text encoded as UTF-16, using the lower-case hex form
 * that appears in stored file names.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace StaffApp.Core.Store.FileSystem
{
    public class FileIntegrityHelper : IFileIntegrityHelper
    {
        //creates a byte[] from the hashValue
        public byte[] ConvertHashAsStringToHash(string hashAsString)
        {
            // The buffer is sized for a 32-byte SHA-256 digest. Each pair of hex digits becomes
            // one byte; for example, "ab" becomes 171.
            var hashValue = new byte[256 / 8];
            for (var i = 0; i < hashAsString.Length; i += 2) hashValue[i / 2] = Convert.ToByte(hashAsString.Substring(i, 2), 16);

            return hashValue;
        }

        public string CreateIntegrityCheck(string text)
        {
            var passwordAsBytes = CalculateSha256Hash(text);

            //generate the hex code for hash value of passwordAsBytes
            var stringBuilder = new StringBuilder();
            foreach (var @byte in passwordAsBytes)
            {
                // The x2 format pads each byte to two lower-case digits, so the result is always
                // 64 characters.
                stringBuilder.AppendFormat("{0:x2}", @byte);
            }

            return stringBuilder.ToString();
        }

        public bool IntegrityCheck(string text, byte[] hashToCompare)
        {
            // Each of the 32 computed bytes is compared with the byte at the same index, and the
            // check succeeds only if none differ.
            return !CalculateSha256Hash(text).Where((t, i) => hashToCompare[i] != t).Any();
        }

        private static byte[] CalculateSha256Hash(string text)
        {
            // UnicodeEncoding is little-endian UTF-16, so text must be hashed this same way every
            // time for stored hashes to match.
            var enc1 = new UnicodeEncoding();
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(enc1.GetBytes(text));
            }
        }
    }
}
