using System.Threading.Tasks;

namespace BraviLor.Scripts.Services
{
    /// <summary>
    /// Local storage used by the services. Paths are relative, for example
    /// "12/ServiceCache/theme.txt". The optional root defaults to null.
    /// </summary>
    public interface IFileUtility
    {
        Task<T> LoadObjectFromLocal<T>(string fileName);
        Task<string> LoadTextFromFile(string fileName, string root = null);
        Task SerializeAndSaveToLocalFile(object value, string fileName);
        Task SaveTextToLocalFile(string text, string fileName, string root = null);
    }
}
