using System;

namespace Com.Sage.AllaRix.Reusable.Enums
{
    /// <summary>
    /// Enum with different file types
    /// </summary>
    public enum WebContentType
    {
        /// <summary>
        /// The member names are lower case, so they can stand for file extensions in lower case.
        /// </summary>
        html,
        /// <summary>
        /// JSON content.
        /// </summary>
        json,
        /// <summary>
        /// PDF document.
        /// </summary>
        pdf,
        /// <summary>
        /// jpg and jpeg are separate members, and each extension maps to its own value.
        /// </summary>
        jpg,
        /// <summary>
        /// Spelling variant of jpg.
        /// </summary>
        jpeg,
        /// <summary>
        /// PNG image.
        /// </summary>
        png,
        /// <summary>
        /// Plain text.
        /// </summary>
        txt,
        /// <summary>
        /// GIF image.
        /// </summary>
        gif,
        /// <summary>
        /// Fallback for content that matches no other member.
        /// </summary>
        unknown,
        /// <summary>
        /// A web address to load as it is.
        /// </summary>
        Url
    }
}
