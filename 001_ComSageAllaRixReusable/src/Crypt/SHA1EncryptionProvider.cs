/*
 * Derives login values from a password, salt and nonce by chained SHA1 hashing. SetUp must run
 * first: it stretches the password, keeps a checksum key built from salt, hashed password and
 * nonce, and stores the value to send as PasswordForRequest. ComputeChecksum then hashes request
 * data together with that key and the current session. Every hash is 40 lowercase hex characters,
 * so salt and nonce need at least 44 characters for the fixed Substring(4, 40) calls.
 */
namespace Com.Sage.AllaRix.Reusable.Crypt
{
    using System;
    using Com.Sage.AllaRix.Reusable.Logging;
    using global::System.Security.Cryptography;
    using global::System.Text;
    using SessionManagement;

    /// <summary>
    /// This Encryption Provider uses SHA1 algorithm to encyrpt passwords. It should be deprecated soon.
    /// </summary>
    [Obsolete("Its strongly adviced to use a better password system")]
    public class SHA1EncryptionProvider : IEncryptionProvider
    {
        private string checksumKey;

        public string PasswordForRequest { get; set; }

        public void SetUp(string originalPassword, string salt, string nonce, int index)
        {
            Logger.Debug("Start Encrypt SHA1");
            Logger.Debug("salt: " + salt);
            Logger.Debug("nonce: " + nonce);
            Logger.Debug("index: " + index.ToString());
            string hashedPassword = GetHashedPassword(originalPassword, salt);
            checksumKey = ComputeSHA1(salt + hashedPassword + nonce);
            PasswordForRequest = GetPwdForRequest(hashedPassword, salt, nonce, index);
        }

        public string ComputeChecksum(string data)
        {
            return ComputeSHA1(data + checksumKey + SessionHandling.Instance.LoggedOnUser?.UserSession);
        }

        private string GetHashedPassword(string orignalPassword, string salt)
        {
            string hashedPassword = orignalPassword;

            // The first XOR uses a salt prefix as long as the password. Then 250 rounds alternate
            // between putting the salt before or after the round number and running hash.
            hashedPassword = ComputeSHA1((StringXOR(hashedPassword, salt.Substring(0, hashedPassword.Length))) + salt);
            hashedPassword = StringXOR(hashedPassword, salt.Substring(4, 40)) + salt;
            for (var i = 1; i <= 250; i++)
            {
                hashedPassword = i % 2 == 0 ? ComputeSHA1(salt + i.ToString() + hashedPassword) : ComputeSHA1(hashedPassword + i.ToString() + salt);
            }

            return hashedPassword;
        }

        public string GetPwdForRequest(string hashedPassword, string salt, string nonce, int index)
        {
            // Mixes the nonce in the same way, then adds index further rounds; with index 0, only
            // the XOR step and the appended nonce remain.
            string pwdForRequest = StringXOR(hashedPassword, nonce.Substring(4, 40)) + nonce;
            for (var i = 1; i <= index; i++)
            {
                pwdForRequest = i % 2 == 0 ? ComputeSHA1(i.ToString() + pwdForRequest + nonce + salt) : ComputeSHA1(pwdForRequest + i.ToString() + salt + nonce);
            }

            return pwdForRequest;
        }

        private static string StringXOR(string string1, string string2)
        {
            // A null or a length mismatch returns string1 unchanged. Otherwise each character pair
            // is XORed and written as unpadded uppercase hex, so 'A' XOR 'B' gives "3".
            if (string1 == null || string2 == null || string1.Length != string2.Length)
            {
                return string1;
            }

            StringBuilder result = new StringBuilder();
            for (int j = 0; j < string1.Length; j++)
            {
                byte value = (byte)(Convert.ToByte(string1[j]) ^ Convert.ToByte(string2[j]));
                result.Append(value.ToString("x").ToUpper());
            }

            return result.ToString();
        }

        private static string ComputeSHA1(string sData)
        {
            return BitConverter.ToString(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(sData))).Replace("-", string.Empty).ToLower();
        }
    }
}
