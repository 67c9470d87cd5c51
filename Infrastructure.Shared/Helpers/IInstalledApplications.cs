namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// The navigation apps installed on the device, in the order they are offered (implemented by
    /// each platform).
    /// </summary>
    public interface IInstalledApplications
    {
        NavigationApplication[] GetNavigationApplications();
    }
}
