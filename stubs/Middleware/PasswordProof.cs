// Part of the stand-in for the middleware: the server side of the app's password proof, computed
// with 001's own SHA1EncryptionProvider so that app and server share one implementation.
using System.Reflection;
using Com.Sage.AllaRix.Reusable.Crypt;

namespace Middleware
{
    /// <summary>
    /// The server keeps a salt and the stored hash per user; a login sends the proof of that hash
    /// for a fresh nonce.
    /// </summary>
    public static class PasswordProof
    {
        // The hash step is private in the provider; the server needs it to store a new password.
        private static readonly MethodInfo HashStep =
            typeof(SHA1EncryptionProvider).GetMethod("GetHashedPassword", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// The hash stored for a password. The salt must be at least 44 characters and not
        /// shorter than the password, and every character must fit in a byte, or the scheme throws.
        /// </summary>
        public static string StoredHash(string password, string salt)
        {
            try
            {
                return (string)HashStep.Invoke(new SHA1EncryptionProvider(), new object[] { password, salt });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// The proof a login must send for the stored hash, the salt, the nonce it was given and the index.
        /// </summary>
        public static string Expected(string storedHash, string salt, string nonce, int index)
        {
            return new SHA1EncryptionProvider().GetPwdForRequest(storedHash, salt, nonce, index);
        }
    }
}
