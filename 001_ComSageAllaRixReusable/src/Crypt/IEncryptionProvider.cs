using System.Linq;

namespace Com.Sage.AllaRix.Reusable.Crypt
{
    /// <summary>
    /// Interface that provides all the necessary methods for encryption.
    /// Its used to handle Input Output between app and middleware.
    /// </summary>
    public interface IEncryptionProvider
    {
        /// <summary>
        /// That value shall be used exclusively in IOProvider and later cleared with null to provide security.
        /// </summary>
        string PasswordForRequest { get; set; }

        /// <summary>
        /// Method to set the parameters relevant for Input Output operations.
        /// </summary>
        /// <param name="orignalPassword">The non-hashed plain text password from app.</param>
        /// <param name="salt">The random number provided by the middleware.</param>
        /// <param name="nonce">The random number provided by the middleware.</param>
        /// <param name="index">The index of the symmetric key to use in I/O operation.</param>
        void SetUp(string orignalPassword, string salt, string nonce, int index);

        /// <summary>
        /// Method to compute the checksum for input validation into middleware.
        /// This checksum shall be used to validage the input into middleware.
        /// </summary>
        /// <param name="data">The data to validate.(ie.ParameterNames part of incoming JSON conmmunication with middleware)</param>
        /// <returns>computed checksum</returns>
        string ComputeChecksum(string data);
    }
}
