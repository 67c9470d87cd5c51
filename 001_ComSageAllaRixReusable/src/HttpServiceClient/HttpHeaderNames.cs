using System;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient
{
    /// <summary>
    /// Constant header parameter names
    /// </summary>
    public static class HttpHeaderNames
    {
        /// <summary>
        /// Header names; NortafenUser and NortafenSession equal MiscConstants.userHeader and sessionHeader
        /// and must stay in step with them.
        /// </summary>
        public const string Accept = "Accept";
        /// <summary>
        /// Accept-Language header name.
        /// </summary>
        public const string AcceptLanguage = "Accept-Language";
        /// <summary>
        /// Content-Type header name.
        /// </summary>
        public const string ContentType = "Content-Type";
        /// <summary>
        /// User header for middleware communication.
        /// </summary>
        public const string NortafenUser = "X-NORTAFEN-USER";
        /// <summary>
        /// Session header for middleware communication.
        /// </summary>
        public const string NortafenSession = "X-NORTAFEN-SESSION";
    }
}
