/*
 * Wraps an MDDatePicker as an input element whose string Value is the picked date in a fixed
 * format, or empty when no date is set. Emptiness lives in the inner picker's NullableDate, while
 * Date and ValueAsDateTime return the picker's Date regardless. Marking the element required
 * writes a helper text, and Required reads that same text back; with IsPrefilledWhenRequired a
 * missing date is then filled with the current time. Focusing an empty picker also fills in the
 * current time, and each pick runs Check while ErrorAfterCheck is set, before notifying
 * OnChangedAction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.Models;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
	public class DateInputElement : InputElement
    {
        // Default date format for NORTAFEN
        public const string NORTAFENDateFormat = "dd.MM.yyyy";
        /// <summary>
        /// Used both to format Value and to parse incoming strings, so both directions agree; it is
        /// also handed to the picker for display.
        /// </summary>
        private readonly string format;

        public override string LabelText 
        {
            get => datePicker.Label.Text;
            set { datePicker.Label.Text = value; }
        }

        // Display date as wanted by NORTAFEN
        public override string DisplayValue
        {
            // The display shows the same formatted string that is sent back, empty when no date is
            // set.
            get => Value;
        }


        public override string Value
        {
            // An empty picker reads as an empty string rather than as a formatted default date.
            get => datePicker.InternalDatePicker.NullableDate == null ? "" : datePicker.Date.ToString(format);
            set {
                // Parsing is exact with the invariant culture, so with the default format only a
                // two-digit day and month and a four-digit year separated by dots are accepted. A
                // non-empty string that fails to parse changes nothing and raises no callback.
                // OldValue is updated only on this successful path.
                if (DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
                {
                    OldValue = datePicker.Date.ToString(format);
                    datePicker.Date = result;
                    OnChangedAction?.Invoke();
                }
                else if(String.IsNullOrEmpty(value)) 
                {
                    if (Required && IsPrefilledWhenRequired)
                    {
                        datePicker.Date = DateTime.Now;
                    }
                    else
                    {
                        // Date is reset first and NullableDate cleared after it, so the getter
                        // hits its null check and returns an empty string.
                        datePicker.Date = default(DateTime);
                        datePicker.InternalDatePicker.NullableDate = null;
                    }
                    OnChangedAction?.Invoke();
                }
            }
        }

        /// <summary>
        /// Returns the picker's Date even when no date is set, so it can read as default(DateTime)
        /// while Value is empty; check Value for emptiness.
        /// </summary>
        public DateTime Date 
        {
            get => datePicker.Date;
        }

        public override bool Required  
        {
            // Required is read back from the helper text, which setting false clears and hides.
            get => !String.IsNullOrEmpty(datePicker.HelperText?.Text);
            // Setting true writes the helper text with TextId 11 and may prefill; setting false
            // clears the text, which is what makes the getter return false.
            set 
            {
                if (value)
                {
                    datePicker.HelperText.Text = "Pflichtfeld";
                    datePicker.HelperText.TextId = 11;
                    datePicker.HelperText.IsVisible = true;

                    // if there is no date yet, make it pre-filled
                    if (datePicker.InternalDatePicker.NullableDate == null && IsPrefilledWhenRequired)
                    { 
                        datePicker.Date = DateTime.Now;
                        this.OnChangedAction?.Invoke();
                    }
                }
                else 
                {
                    datePicker.HelperText.TextId = -1;
                    datePicker.HelperText.Text = "";
                    datePicker.HelperText.IsVisible = false;
                }
            }
        }

        public bool IsPrefilledWhenRequired { get; set; } = true;

        protected readonly Label errorMarker = new Label()
        {
            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
            TextColor = Com.Sage.AllaRix.Reusable.AppCommons.App.Error
        };

        private readonly MDDatePicker datePicker = new MDDatePicker();

        public DateInputElement(string format = NORTAFENDateFormat)
		{
            datePicker.InternalDatePicker.TextColor = Com.Sage.AllaRix.Reusable.AppCommons.App.AccentedText;
            elementLayout.Children.Add(datePicker);
            this.format = format;
            datePicker.InternalDatePicker.Format = format;
            datePicker.InternalDatePicker.NullDateString = "...";
            datePicker.InternalDatePicker.NullableDate = null;

            // Focusing an empty picker fills in the current date and time and notifies, so the
            // element is no longer empty once it gains focus.
            datePicker.InternalDatePicker.Focused += (object sender, FocusEventArgs args) =>
            {
                if (datePicker.InternalDatePicker.NullableDate == null)
                {
                    datePicker.Date = DateTime.Now;
                    OnChangedAction?.Invoke();
                }
            };

            // The Android-only negative top margin applies to the error marker that
            // UpdateErrorDisplay adds.
            errorMarker.Margin = Device.RuntimePlatform == Device.Android ? new Thickness(5, -10, 0, 0) : new Thickness(5, 0, 0, 0);

            // OnChangedAction fires on every pick; Check and the error display refresh run first,
            // and only while ErrorAfterCheck is set.
            datePicker.InternalDatePicker.DateSelected += (object sender, DateChangedEventArgs args) =>
            {
                if (ErrorAfterCheck)
                {
                    Check();
                    UpdateErrorDisplay();
                }
                OnChangedAction?.Invoke();
            };
		}

        public DateTime MinDate {
            get => datePicker.MinDate; 
            set => datePicker.MinDate = value;
        }

        public DateTime MaxDate {
            get => datePicker.MaxDate;
            set => datePicker.MaxDate = value;
        }

        public DateTime ValueAsDateTime {
            get => datePicker.Date;
        }

        /// <summary>
        /// Unlike the base version, DefaultValue is left out of the match parameters.
        /// </summary>
        public override Dictionary<string, string> GetParametersToMatch()
        {
            return new Dictionary<string, string>
            {
                { "Type", GetType().ToString() },
                { "LabelText", LabelText },
                { "Name", Name }
            };
        }

        protected override void UpdateErrorDisplay()
        {
            // While an error is shown, the error marker takes the place of the helper text;
            // clearing the error removes the marker and shows the helper text again.
            if (ErrorAfterCheck) 
            {
                errorMarker.Text = ErrorText;
                elementLayout.Children.Add(errorMarker);
                datePicker.HelperText.IsVisible = false;
            }
            else 
            {
                elementLayout.Children.Remove(errorMarker);
                datePicker.HelperText.IsVisible = true;
            }
        }
    }
}
