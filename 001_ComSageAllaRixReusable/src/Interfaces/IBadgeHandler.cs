namespace Com.Sage.AllaRix.Reusable.Interfaces
{
    /// <summary>
    /// An interface to work with the badge number on the application icon of the homescreen.
    /// iOS-Only because Android doesnt provide this option through Xamarin.Forms
    /// </summary>
    public interface IBadgeHandler
    {
        /// <summary>
        /// Set only; the number cannot be read back through this interface.
        /// </summary>
        int BadgeNumber { set; }
    }
}
