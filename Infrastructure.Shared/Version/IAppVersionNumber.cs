namespace Infrastructure.Shared.Version
{
    /// <summary>
    /// The version of the installed app (implemented by each platform); null when unknown.
    /// </summary>
    public interface IAppVersionNumber
    {
        string Get();
    }
}
