namespace Com.Sage.AllaRix.Reusable.Exceptions
{
    /// <summary>
    /// Codes for SageException handling.
    /// </summary>
    enum SMBErrorCode
    {
        /// <summary>
        /// Error code of "no_version_number" in backend.
        /// </summary>
        MIDDLEWARE_NORTAFEN_VERSION_NULL = 55,

        /// <summary>
        /// Error code of "no_version_number" in backend.
        /// </summary>
        MIDDLEWARE_PROGRESS_VERSION_NULL,

        /// <summary>
        /// Error code of "no_version_number" in backend.
        /// </summary>
        MIDDLEWARE_MIDDLEWARE_VERSION_NULL
    }
}
