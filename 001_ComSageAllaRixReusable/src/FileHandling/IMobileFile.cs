/*
 * Describes a file set by name, extension and relative path, with read-only absolute path, full
 * name and existence check, plus methods to write text, lines or bytes, read it back and delete
 * it.
 */
namespace Com.Sage.AllaRix.Reusable.FileHandling
{
    /// <summary>
    /// Interface for an general mobile file.
    /// </summary>
    public interface IMobileFile
    {
        string Extention { get; set; }
        string Name { get; set; }
        string RelativePath { get; set; }
        string AbsolutePath { get; }
        string FullFilenameAndPath { get; }
        bool Exists { get; }
        void Write(string[] lines);
        void Write(byte[] bytes);
        void Write(string text);
        string[] ReadLines();
        string ReadText();
        void Delete();
    }
}
