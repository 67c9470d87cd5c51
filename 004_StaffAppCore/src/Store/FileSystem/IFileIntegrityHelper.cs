/*
 * Creates a string integrity check for text, parses such a string back to hash bytes, and verifies
 * text against a hash.
 */
namespace StaffApp.Core.Store.FileSystem
{
    public interface IFileIntegrityHelper
    {
        byte[] ConvertHashAsStringToHash(string hashAsString);

        string CreateIntegrityCheck(string text);

        bool IntegrityCheck(string text, byte[] hashToCompare);
    }
}
