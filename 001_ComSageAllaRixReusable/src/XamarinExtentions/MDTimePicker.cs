/*
 * Stacks a caption label, a time picker and a hidden helper label into one time field, with a
 * callback for time changes. The callback runs from the picker's PropertyChanged handler whenever
 * its Time changes, by user or code, and the Time setter runs it once more after writing. So a
 * changed value set through Time runs the callback twice, and an unchanged one once.
 */
using System;
using Xamarin.Forms;
namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    public class MDTimePicker : StackLayout
    {
        public string Format
        {
            get
            {
                return InternalTimePicker.Format;
            }

            set
            {
                InternalTimePicker.Format = value;
            }
        }

        /// <summary>
        /// Called without arguments, so the handler reads the new value from Time.
        /// </summary>
        public Action OnTimeChangedAction { get; set; }

        public TimeSpan Time
        {
            get
            {
                return InternalTimePicker.Time;
            }

            set
            {
                InternalTimePicker.Time = value;
                // Runs even when the value is the same, when the picker raises no change event.
                OnTimeChangedAction?.Invoke();
            }
        }

        public bool Required { get; set; }
        public AutoTranslationLabel Label { get; set; } = new AutoTranslationLabel();

        public AutoTranslationLabel HelperText { get; set; } = new AutoTranslationLabel();

        public TimePicker InternalTimePicker { get; set; } = new TimePicker();

        public MDTimePicker()
        {
            Label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            Label.Margin = new Thickness(5, 0, 0, 0);

            InternalTimePicker.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(DatePicker));
            // 24-hour hours and minutes, so half past two in the afternoon shows as 14:30.
            InternalTimePicker.Format = "HH:mm";
            InternalTimePicker.PropertyChanged += (sender, e) => {
                // Only Time changes count; format, font and other property changes are ignored.
                if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                {
                    // Property changed 
                    OnTimeChangedAction?.Invoke();
                }
            };

            this.HelperText.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            this.HelperText.IsVisible = false;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    this.HelperText.Margin = new Thickness(5, 0, 0, 0);
                    break;
                case Device.Android:
                    // Same Android spacing as the date field: picker up 15 units, helper up 10
                    // units.
                    this.InternalTimePicker.Margin = new Thickness(0, -15, 0, 0);
                    this.HelperText.Margin = new Thickness(5, -10, 0, 0);
                    break;
                default:
                    this.HelperText.Margin = new Thickness(5, 0, 0, 0);
                    break;
            }

            this.Children.Add(this.Label);
            this.Children.Add(this.InternalTimePicker);
            this.Children.Add(this.HelperText);
        }
    }
}
