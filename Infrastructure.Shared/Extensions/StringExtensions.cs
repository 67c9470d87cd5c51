using System.Globalization;

namespace Infrastructure.Shared.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// "ANTWERP" and "antwerp" both become "Antwerp"; null stays null.
        /// </summary>
        public static string ToTitleCase(this string text)
        {
            return text == null ? null : CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
        }
    }
}
