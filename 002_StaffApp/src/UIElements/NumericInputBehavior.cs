/*
 * Filters every text change of a NumericEntry and turns both separators into a comma. The new text
 * is written back, or replaced by the previous text when it fails to parse or breaks the sign,
 * integer or decimal limits. Parsing uses the CultureInfo instance held here, whose
 * NumberDecimalDigits follows DecimalDigits.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
    public class NumericInputBehavior : Behavior<NumericEntry>
    {
        private int decimalDigits = 2;

        /// <summary>
        /// Number of digits after the decimal point; -1 sets no limit and leaves the culture's
        /// number format as it is.
        /// </summary>
        public int DecimalDigits
        {
            get => decimalDigits;
            set
            {
                decimalDigits = value;
                if (value >= 0)
                {
                    this.CultureInfo.NumberFormat.NumberDecimalDigits = value;
                }
            }
        }

        public CultureInfo CultureInfo { get; } = new CultureInfo("de");

        //number of digits before the decimal point (including decimal point)
        //negative number means that this restriction isn't applied
        public int IntegerDigits { get; set; } = -1;
        public bool AreNegativeNumbersAllowed { get; set; } = true;

        public NumericInputBehavior() => CultureInfo.NumberFormat.CurrencyDecimalSeparator = ",";

        protected override void OnAttachedTo(NumericEntry entry)
        {
            // Subscribed here and removed on detach, so the behavior stops handling an entry it
            // has left.
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(NumericEntry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            // Empty text is left as entered, so the field can be cleared.
            if (!string.IsNullOrEmpty(args.NewTextValue))
            {
                string enteredValue = args.NewTextValue;
                int pointIndex = enteredValue.IndexOf(".");
                int kommaIndex = enteredValue.IndexOf(",");
                // When both separators are present, the earlier one is taken as a thousands mark
                // and dropped. "1.234,5" becomes "1234,5"; "1,234.5" becomes "1234.5" and then
                // "1234,5" below.
                if (pointIndex > -1 && kommaIndex > -1)
                {
                    enteredValue = (pointIndex < kommaIndex) ? enteredValue.Replace(".", "") : enteredValue.Replace(",", "");
                }

                enteredValue = enteredValue.Replace('.', ',');
                if (enteredValue.StartsWith(","))
                {
                    enteredValue = "-" + enteredValue.Substring(1);
                }

                // A lone minus cannot parse, so it is let through to allow starting a negative
                // number.
                if (AreNegativeNumbersAllowed && "-" == enteredValue)
                {
                    ((NumericEntry)sender).Text = enteredValue;
                }
                else if (!AreNegativeNumbersAllowed && enteredValue.StartsWith("-") || DecimalDigits == 0 && enteredValue.Contains(","))
                {
                    ((NumericEntry)sender).Text = args.OldTextValue; // Revert
                }
                else
                {
                    double val;
                    if (double.TryParse(enteredValue, NumberStyles.Number, CultureInfo, out val))
                    {
                        // The limit applies to the magnitude. With IntegerDigits 3, Math.Pow gives
                        // 1000, so 1000 passes and 1000,5 is reverted.
                        if (IntegerDigits > -1 && Math.Abs(val) > Math.Pow(10, IntegerDigits))
                        {
                            ((NumericEntry)sender).Text = args.OldTextValue; // Revert
                            return;
                        }
                    }
                    else
                    {
                        ((NumericEntry)sender).Text = args.OldTextValue; // Revert
                        return;
                    }

                    // Counts the digits after the comma. For "12,345" that is 6 - 2 - 1 = 3, which
                    // exceeds a limit of 2, so the text is reverted.
                    if (DecimalDigits > -1 && enteredValue.Contains(",") && enteredValue.Length - enteredValue.IndexOf(",") - 1 > DecimalDigits)
                    {
                        ((NumericEntry)sender).Text = args.OldTextValue;//Revert
                    }
                    else ((NumericEntry)sender).Text = enteredValue;
                }
            }
        }
    }
}
