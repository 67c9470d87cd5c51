using Xamarin.Forms;

namespace StaffApp.Core.Behaviors
{
    /// <summary>
    /// Attached settings for the line under an entry: when ApplyLineColor is set, the platform's
    /// entry renderer draws that line in LineColor (e.g. red while the input is invalid).
    /// </summary>
    public static class LineColorBehavior
    {
        public static readonly BindableProperty ApplyLineColorProperty = BindableProperty.CreateAttached("ApplyLineColor", typeof(bool), typeof(LineColorBehavior), false);

        public static readonly BindableProperty LineColorProperty = BindableProperty.CreateAttached("LineColor", typeof(Color), typeof(LineColorBehavior), Color.Default);

        public static bool GetApplyLineColor(BindableObject view) => (bool)view.GetValue(ApplyLineColorProperty);

        public static void SetApplyLineColor(BindableObject view, bool value) => view.SetValue(ApplyLineColorProperty, value);

        public static Color GetLineColor(BindableObject view) => (Color)view.GetValue(LineColorProperty);

        public static void SetLineColor(BindableObject view, Color value) => view.SetValue(LineColorProperty, value);
    }
}
