/*
 * Exception that carries an XHR error string, a numeric error code and an error text; the text
 * also serves as the exception message, and ErrorCodes lists one named code.
 */
namespace Com.Sage.AllaRix.Reusable.Exceptions
{
    using System;

    public class XHRErrorException : Exception
    {
        public enum ErrorCodes
        {
            PasswortExpired
        }

        public string XHRError;
        public int ErrorCode;
        public string Error;

        public XHRErrorException(string xhrerror, int errorCode, string error) : base(error)
        {
            this.XHRError = xhrerror;
            this.ErrorCode = errorCode;
            this.Error = error;
        }
    }
}
