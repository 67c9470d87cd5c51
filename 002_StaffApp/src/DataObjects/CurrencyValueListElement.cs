/*
 * Offers a static helper that formats an amount of money for display through localized text 315.
 */
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Newtonsoft.Json;
using StaffApp.Models;
using System.Globalization;

namespace StaffApp.DataObjects
{
    /// <summary>
    /// A StandardList Element for a Amount of Money
    /// </summary>
    public class CurrencyValueListElement : StandardListElement
    {
        public static string FormatAsCurrency(double value)
        {
            // The fixed de-DE culture makes the output independent of the device culture: 1234.5
            // becomes "1.234,50", and two decimals are always shown.
            string stringValue = value.ToString("N2", CultureInfo.CreateSpecificCulture("de-DE"));
            Language.UpdateParameterForTranslation(315, 1, stringValue);
            return Language.GetTextById(315, "EUR " + stringValue);
        }
    }
}
