/*
 * Replaces the Android renderer for every Telerik RadCalendar so the native calendar control uses
 * a UK-locale Java calendar.
 */
using Android.Content;
using Java.Util;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.InputRenderer.Android;
using Xamarin.Forms.Platform.Android;
using StaffApp.Droid;
using Xamarin.Forms;
[assembly: ExportRenderer(typeof(RadCalendar), typeof(CustomCalendarRenderer))]

namespace StaffApp.Droid
{
    public class CustomCalendarRenderer : CalendarRenderer
    {
        public CustomCalendarRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<RadCalendar> e)
        {
            base.OnElementChanged(e);
            // Control exists only once the base renderer has created the native view; assigning
            // the calendar without this check would throw on a null control.
            if ((Control != null))
            {
                // The configured Java calendar is handed to the native control, which takes its
                // week layout from it.
                Java.Util.Calendar calendar = Java.Util.Calendar.GetInstance(Java.Util.Locale.Uk);
                calendar.FirstDayOfWeek = Java.Util.Calendar.Monday; // Make Mon the first day of week.
                Control.Calendar = calendar;
            }
        }
    }
}
