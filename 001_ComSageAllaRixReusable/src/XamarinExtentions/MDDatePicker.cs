/*
 * Stacks a caption label, a NullableDatePicker and a hidden helper label into one date field. The
 * outer properties pass format, date and limits through to the inner picker. The three children
 * are added once in the constructor, so assigning a new Label, HelperText or InternalDatePicker
 * later does not change what is shown.
 */
using System;
using Xamarin.Forms;
namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
	public class MDDatePicker : StackLayout
    {
        public string Format {
            get
            {
                return InternalDatePicker.Format;
            }

            set
            {
                InternalDatePicker.Format = value;
            }
        }

        public DateTime Date
        {
            get
            {
                return InternalDatePicker.Date;
            }

            set
            {
                // Reads come from Date but writes go to NullableDate on the inner picker.
                InternalDatePicker.NullableDate = value;
            }
        }

        /// <summary>
        /// Kept apart from the picker, so MinDate reads back default(DateTime) until it is set,
        /// whatever limit the picker itself has.
        /// </summary>
        private DateTime minDate;
        public DateTime MinDate
        {
            get
            {
                return this.minDate;
            }

            set
            {
                this.minDate = value;
                InternalDatePicker.MinimumDate = value;
            }
        }

        /// <summary>
        /// Like minDate, this returns default(DateTime) until MaxDate is set.
        /// </summary>
        private DateTime maxDate;
        public DateTime MaxDate
        {
            get
            {
                return this.maxDate;
            }

            set
            {
                this.maxDate = value;
                InternalDatePicker.MaximumDate = value;
            }
        }

        public AutoTranslationLabel Label { get; set; } = new AutoTranslationLabel();

        public AutoTranslationLabel HelperText { get; set; } = new AutoTranslationLabel();

        public NullableDatePicker InternalDatePicker { get; set; } = new NullableDatePicker();

        public MDDatePicker()
        {
            this.Label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            this.Label.Margin = new Thickness(5, 0, 0, 0);

            this.InternalDatePicker.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(DatePicker));
            // Default day, month, four-digit year with dots; the Format property can replace it.
            this.InternalDatePicker.Format = "dd.MM.yyyy";

            this.HelperText.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            // Helper text starts hidden; callers show it when they need to.
            this.HelperText.IsVisible = false;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    this.HelperText.Margin = new Thickness(5, 0, 0, 0);
                    break;
                case Device.Android:
                    // On Android the negative top margins move the picker up 15 units toward the
                    // caption and the helper up 10 units toward the picker.
                    this.InternalDatePicker.Margin = new Thickness(0, -15, 0, 0);
                    this.HelperText.Margin = new Thickness(5, -10, 0, 0);
                    break;
                default:
                    this.HelperText.Margin = new Thickness(5, 0, 0, 0);
                    break;
            }

            // The order sets the vertical order: caption, picker, helper.
            this.Children.Add(this.Label);
            this.Children.Add(this.InternalDatePicker);
            this.Children.Add(this.HelperText);
        }
    }
}
