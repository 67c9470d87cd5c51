namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// Hands a Sygic link to the navigation app on the device (implemented by each platform).
    /// </summary>
    public interface IOpenSygic
    {
        void OpenOnDevice(string uri);
    }
}
