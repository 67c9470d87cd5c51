using System;
using Xamarin.Forms;

namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    /// <summary>
    /// DatePicker that can hold no date: NullableDate is null until a date is set or picked.
    /// </summary>
    public class NullableDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(NullableDatePicker), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is DateTime date)
                {
                    ((NullableDatePicker)bindable).Date = date;
                }
            });

        public NullableDatePicker()
        {
            DateSelected += (sender, args) => NullableDate = args.NewDate;
        }

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set => SetValue(NullableDateProperty, value);
        }

        /// <summary>
        /// The text shown while NullableDate is null.
        /// </summary>
        public string NullDateString { get; set; }
    }
}
