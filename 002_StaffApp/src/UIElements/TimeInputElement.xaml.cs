using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
    /// <summary>
    /// Element to capture a time of the day value with the help of a <see cref="MDTimePicker"/>. This element not does not totally work with <see cref="RequiredAfterCheck"/> because this element does not allow an empty value.
    /// Therefore you should not use <see cref="Check"/> but <see cref="CheckTime"/>.
    /// The value of this element does not have to be a valid time and then it is displayed empty for <see cref="ToStringFormat"/> "hh\:mm" and the internal value is not changed.
    /// the value is loaded with <see cref="ToStringFormat"/> so it should be a valid <see cref="TimeSpan"/>.
    /// Can also get setted to an empty string, esp. if the element is invalid, but then again not for <see cref="ToStringFormat"/> "hh\:mm".
    /// <seealso cref="MDTimePicker"/>
    /// </summary>
    public class TimeInputElement : InputElement
    {
        /// <summary>
        /// The format to show when the element is empty.
        /// </summary>
        private const string emptyFormat = "'--:--'";
        /// <summary>
        /// The description that will be displayed.
        /// </summary>
        public override string LabelText
        {
            get => timePicker.Label.Text;
            set => timePicker.Label.Text = value;
        }

        /// <summary>
        /// The value in the time format of <see cref="ToStringFormat"/>. A value that can not be parsed in this format is ignored.
        /// </summary>
        public override string Value
        {
            get => internalValue;
            set
            {
                //If value is not valid do nothing (will not get into causing weird times back.
                //But also the internal value will stay the same.
                if (string.IsNullOrEmpty(value))
                {
                    // OldValue is captured before anything is cleared, so it holds the last real
                    // time.
                    OldValue = internalValue;
                    // Setting Time can raise the picker's Time change, which writes a formatted
                    // string into internalValue. Because of this, internalValue is nulled only
                    // after this line.
                    timePicker.Time = TimeSpan.Zero;
                    // The literal format makes the picker show dashes instead of 00:00.
                    timePicker.Format = emptyFormat;
                    internalValue = null;
                }
                else if (TimeSpan.TryParseExact(value, format : ToStringFormat, CultureInfo.InvariantCulture, out TimeSpan date))
                {
                    //The time picker will hold a time. It will always holl the time. It never will be empty.
                    timePicker.Format = InputFormat;
                    OldValue = internalValue;
                    // internalValue is set before Time. Then, when the change handler formats the
                    // same time, it finds the strings equal and leaves OldValue alone.
                    internalValue = value;
                    timePicker.Time = date;
                }
                //Else do nothing so the empty value checking will not get triggered and false posotives happen.

                UpdateErrorDisplay();
            }
        }

        /// <summary>
        /// Makes this field visibly know that it is required if true.
        /// </summary>
        public override bool Required
        {
            // Being required is read from the helper text, not from a separate flag.
            get => !string.IsNullOrEmpty(timePicker.HelperText?.Text);
            set
            {
                if (value)
                {
                    // TextId 11 is stored with the text so the translation can replace it.
                    this.timePicker.HelperText.Text = "Pflichtfeld";
                    this.timePicker.HelperText.TextId = 11;
                    this.timePicker.HelperText.IsVisible = true;
                }
                else
                {
                    this.timePicker.HelperText.TextId = -1;
                    this.timePicker.HelperText.Text = "";
                    this.timePicker.HelperText.IsVisible = false;
                }
            }
        }
        /// <summary>
        /// The current value.
        /// </summary>
        private string internalValue = null;

        /// <summary>
        /// The format that is used to convert the internal time to a string for outside usage or to display it.
        /// </summary>
        public string ToStringFormat { get; set; } = "hh\\:mm";

        /// <summary>
        /// The format that is displayed when the entry field is focused. One day will be implemented to use ToStringFormat dynamically here.
        /// </summary>
        public string InputFormat { get; set; } = "HH:mm";

        /// The error marker which shows up before the helper label if <see cref="ErrorAfterCheck"/> and <see cref="HasError"/>.
        protected readonly Label errorMarker = new Label() { FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), TextColor = App.Error };

        /// <summary>
        /// The invisible time picker.
        /// </summary>
        private readonly MDTimePicker timePicker = new MDTimePicker();

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public TimeInputElement() : base()
        {
            timePicker.InternalTimePicker.TextColor = App.AccentedText;
            timePicker.Format = emptyFormat;

            //Instead of the wrappers TimeChanged event take the actual time picker with its property.
            timePicker.InternalTimePicker.PropertyChanged += this.InternalTimePickerPropertyChanged;
            //This is the trick to get the display to start empty and display the correct format if focused.
            timePicker.InternalTimePicker.Focused += (obj, args) => timePicker.Format = InputFormat;
            timePicker.InternalTimePicker.Unfocused += (obj, args) =>
            {
                // Dashes return on leaving focus only while no value is held. A chosen time stays
                // visible.
                if (internalValue == null)
                {
                    timePicker.Format = emptyFormat;
                }
            };

            elementLayout.Children.Add(timePicker);

            // On Android the error marker is pulled up by 10, matching the offset the other
            // elements use.
            errorMarker.Margin = Device.RuntimePlatform == Device.Android ? new Thickness(5, -10, 0, 0) : new Thickness(5, 0, 0, 0);
        }

        /// <summary>
        /// Perform action after the internal time picket got changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InternalTimePickerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the Time property matters here. The picker raises PropertyChanged for many
            // other properties.
            if ("Time" == e.PropertyName)
            {
                // Any change of time means a value exists, so the dash format is dropped.
                timePicker.Format = InputFormat;

                /// Null-able hack is here in case <see cref="Value"/> get set to null that the element still then can set
                /// the internal value by getting the time from the internal time picker.
                string time = timePicker.Time.ToString(ToStringFormat);
                // This skips an update when the picker merely reports the value already held, as
                // after the Value setter. OldValue then keeps the previous distinct value.
                if (time != internalValue)
                {
                    OldValue = internalValue;
                    internalValue = time;
                }

                //Instead of the wrappers TimeChanged event next to the even called here also the wrapper changes its time.
                if (ErrorAfterCheck)
                {
                    // Live rechecking happens only once an error display has been requested, so
                    // the field shows no error before its first check.
                    Check();
                }
            }
        }

        /// <summary>
        /// Updates the representation of <see cref="ErrorText"/> if this <see cref="errorMarker"/> exists and <see cref="ErrorAfterCheck"/>.
        /// While there is an error display, the normal display value will be not visible. Overwrite if not suitable for your <see cref="Element"/>.
        /// </summary>
        protected override void UpdateErrorDisplay()
        {
            if (ErrorAfterCheck)
            {
                // The error takes the helper's place: the helper is hidden while the marker is
                // added below the picker.
                errorMarker.Text = ErrorText;
                elementLayout.Children.Add(this.errorMarker);
                timePicker.HelperText.IsVisible = false;
            }
            else
            {
                // Clearing the error brings the helper text back as visible. If Required was
                // switched off, this shows it again.
                elementLayout.Children.Remove(this.errorMarker);
                timePicker.HelperText.IsVisible = true;
            }
        }
    }
}
