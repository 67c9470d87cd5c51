namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// A document that can be downloaded from Url and kept under Filename.
    /// </summary>
    public interface IDocumentModel
    {
        string Filename { get; }

        string Url { get; }
    }
}
