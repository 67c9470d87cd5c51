/*
 * Chooses a checkbox image from two states: IsEnabled selects the active or inactive pair, and
 * Toggled selects checked or unchecked within it.
 */
using StaffApp.UIElements;
using Com.Sage.AllaRix.Reusable.AppCommons;

namespace StaffApp.UIElements
{
    public class Checkbox : Switchbox
    {
        public string ImageSource
        {
            // For example, IsEnabled false with Toggled true gives CheckedDisabledImageSource,
            // which defaults to "checked_inactive.png".
            get => IsEnabled ? (Toggled ? CheckedImageSource : UncheckedImageSource) : (Toggled ? CheckedDisabledImageSource : UncheckedDisabledImageSource);
        }
        public string UncheckedImageSource { get; set; } = App.UncheckedImage;
        public string CheckedImageSource { get; set; } = App.CheckedImage;
        public string UncheckedDisabledImageSource { get; set; } = "unchecked_inactive.png";
        public string CheckedDisabledImageSource { get; set; } = "checked_inactive.png";
        public override bool Toggled {get; set;} = false;
        public bool IsEnabled { get; set; } = true;
    }
}
