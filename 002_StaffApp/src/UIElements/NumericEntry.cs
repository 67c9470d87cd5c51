/*
 * Entry subclass whose only change is the app's accent text color and secondary placeholder color.
 */
using Com.Sage.AllaRix.Reusable.AppCommons;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
    public class NumericEntry : Entry
    {
        public NumericEntry()
        {
            TextColor = App.AccentedText;
            PlaceholderColor = App.SecondaryText;
        }
    }
}
