namespace Com.Sage.AllaRix.Reusable.Interfaces
{
    /// <summary>
    /// Supplies the installed app version from the platform.
    /// </summary>
    public interface IVersionNumberHandler
    {
        /// <summary>
        /// To get the currently installed version number as per os platform
        /// </summary>
        string GetVersionNumber();
    }
}
