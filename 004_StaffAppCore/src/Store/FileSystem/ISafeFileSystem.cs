/*
 * Loads, saves and removes objects by file name, asynchronously; T must have a public
 * parameterless constructor.
 */
using System.Threading.Tasks;

namespace StaffApp.Core.Store.FileSystem
{
    public interface ISafeFileSystem
    {
        Task<T> GetObjectFromFile<T>(string filename) where T : new();

        Task SaveObjectToFile<T>(string filename, T objectToSave) where T : new();

        Task RemoveObjectFromFileSystem(string filename);
    }
}
