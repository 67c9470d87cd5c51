namespace Com.Sage.AllaRix.Reusable.HttpServiceClient
{
    /// <summary>
    /// Constant default header values
    /// </summary>
    public static class HttpHeaderDefaults
    {
        /// <summary>
        /// Content type values; ContentTypeJson equals MiscConstants.jsonContentType.
        /// </summary>
        public const string ContentTypeJson = "application/json";
        /// <summary>
        /// XML content type.
        /// </summary>
        public const string ContentTypeXml = "application/xml";
        /// <summary>
        /// HTML content type.
        /// </summary>
        public const string ContentTypeTextHtml = "text/html";
        /// <summary>
        /// en-US = English with US formatting
        /// </summary>
        public const string AcceptedLanguageUS = "en-US";
        /// <summary>
        /// de-DE = German with German formatting. This is the app wide default.
        /// </summary>
        public const string AcceptedLanguageDE = "de-DE";
    }
}
