using System;
using System.Globalization;

namespace Infrastructure.Shared.Helpers
{
    public static class FromStringConverter
    {
        /// <summary>
        /// Reads a setting sent as text: "true"/"false" or a number ("1" is true) for bool,
        /// invariant numbers otherwise. Empty or unreadable text gives the type's default.
        /// </summary>
        public static T GetValue<T>(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return default(T);
            }
            value = value.Trim();
            try
            {
                if (typeof(T) == typeof(bool) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                {
                    return (T)(object)(number != 0);
                }
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return default(T);
            }
        }
    }
}
