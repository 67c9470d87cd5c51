/*
 * Makes NumericEntry controls on Android show a numeric keyboard that also accepts a minus sign.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using StaffApp.Droid;
using StaffApp.UIElements;
[assembly: ExportRenderer(typeof(NumericEntry), typeof(NumericEntryRenderer))]

namespace StaffApp.Droid
{
    public class NumericEntryRenderer : EntryRenderer
    {
        public NumericEntryRenderer(Context context) : base(context)            
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Control is null until the native view exists. The flags combine the number class
            // with the signed flag, and decimal input is not among them.
            if (Control != null)
            {
                ((TextView)Control).InputType = Android.Text.InputTypes.ClassNumber |
                                    Android.Text.InputTypes.NumberFlagSigned;
            }
        }
    }
}
