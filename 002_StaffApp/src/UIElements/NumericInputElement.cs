using System;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
    /// <summary>
    /// Single-line input that uses NumericEntry with NumericInputBehavior and exposes the text as a
    /// double.
    /// </summary>
    public class NumericInputElement : SingleLineTextInputElement
    {
        #region backing fields

        private readonly NumericInputBehavior numericInputBehavior;
        protected NumericEntry entry;

        private string lastParsed;
        private double numericValue;
        private string valueInternal;

        #endregion

        #region Getter & Setter for interface properties

        /// <summary>
        /// sets the number of allowed digits after the decimal point
        /// </summary>
        public int DecimalDigits
        {
            get => numericInputBehavior.DecimalDigits;
            set => numericInputBehavior.DecimalDigits = value;
        }

        /// <summary>
        /// sets the number of allowed digits before the decimal point (including decimal point)
        /// negative number means that this restriction isn't applied
        /// </summary>
        public int IntegerDigits
        {
            get => numericInputBehavior.IntegerDigits;
            set => numericInputBehavior.IntegerDigits = value;
        }

        public bool AreNegativeNumbersAllowed
        {
            get => numericInputBehavior.AreNegativeNumbersAllowed;
            set => numericInputBehavior.AreNegativeNumbersAllowed = value;
        }

        protected override Entry Entry
        {
            get
            {
                // Built once and reused so every caller sees the same entry the behavior is
                // attached to.
                if (entry != null)
                    return entry;
                entry = new NumericEntry
                {
                    WidthRequest = 5000, //needed for iPad to prevent the cursor from being missing if the editor gets slim
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                return entry;
            }
        }

        protected override void OnCompleted(object sender, EventArgs e)
        {
            // The committed text is captured before the base handler runs, so NumericValue already
            // sees it there.
            valueInternal = Entry.Text;
            base.OnCompleted(sender, e);
        }

        #endregion

        public NumericInputElement() : base()
        {
            numericInputBehavior = new NumericInputBehavior();
            // The base constructor already built the entry through the Entry getter and laid it
            // out with its handlers; a second one made here stood outside the layout.
            Entry.TextColor = Com.Sage.AllaRix.Reusable.AppCommons.App.AccentedText;
            Entry.PlaceholderColor = Com.Sage.AllaRix.Reusable.AppCommons.App.SecondaryText;
            lastParsed = null;
            numericValue = 0;
            valueInternal = "";
            Entry.Keyboard = Keyboard.Numeric;
            Entry.Behaviors.Add(numericInputBehavior);
            Entry.Focused += (obj, eArgs) =>
            {
                // "0,00" is the placeholder zero written on unfocus; clearing it on focus lets the
                // user type without deleting it first.
                if (Entry.Text == "0,00")
                {
                    Entry.Text = "";
                }

            };
            Entry.Unfocused += (obj, eArgs) =>
            {
                // An empty field shows as "0,00" once focus leaves, which NumericValue reads as 0.
                if(Entry.Text == "")
                {
                    Entry.Text = "0,00";
                }

            };
        }

        public override string Value
        {
            get => base.Value;
            set
            {
                valueInternal = value; //set the internal value to the parameter -> without that the old value would be set (even if it throws no exception)
                base.Value = value;
            }
        }

        public double NumericValue
        {
            get
            {
                // NumericValue reads valueInternal, which only changes on commit or on a
                // Value/NumericValue set, not on every keystroke.
                if (string.IsNullOrEmpty(valueInternal))
                {
                    return 0;
                }
                else if (valueInternal == lastParsed)
                {
                    return numericValue;
                }
                else
                {
                    // lastParsed is updated even when parsing fails, so the same unparsable text
                    // keeps yielding 0 without parsing again.
                    lastParsed = valueInternal;
                    double val;
                    bool isNumberParsable = double.TryParse(valueInternal, System.Globalization.NumberStyles.Number, numericInputBehavior.CultureInfo, out val);
                    if (isNumberParsable)
                    {
                        numericValue = val;
                        return numericValue;
                    }
                    else
                    {
                        numericValue = 0;
                        return 0;
                    }

                }
            }
            set
            {
                numericValue = value;
                string format = "";
                // Adds IntegerDigits-1 optional "#" places; optional places change no output, only
                // the text of the format.
                for (int ii = 1; ii < IntegerDigits; ii++)
                {
                    format += "#";
                }

                // Two decimals get fixed zeros ("1,50"); other counts use optional "#" places, so
                // 1.5 with 3 decimals shows "1,5".
                if (DecimalDigits < 1)
                {
                    format += "0";
                }
                else if (DecimalDigits == 2)
                {
                    format += "0.00";
                }
                else
                {
                    format += "0.";
                    for (int ii = 0; ii < DecimalDigits; ii++)
                    {
                        format += "#";
                    }
                }

                var valueParsed = value.ToString(format, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"));
                // Marks the formatted text as already parsed, so NumericValue returns the assigned
                // double without rounding through text.
                lastParsed = valueParsed;

                valueInternal = valueParsed; //the value has to be set before the DisplayValue (for getting assigned asynchron), because otherwise the displayed value won't be accurate
                Device.BeginInvokeOnMainThread(() =>
                    Value = valueParsed //the StackLayout will be set visible after the Value is set, if the value isn't empty
                );
            }
        }

        /// <summary>
        /// A typed zero counts as empty, the same as no input at all.
        /// </summary>
        public override bool IsEmpty => NumericValue == 0;
    }
}
