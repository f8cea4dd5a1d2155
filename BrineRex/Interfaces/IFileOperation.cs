using System;
using System.IO;
using System.Threading.Tasks;
namespace BrineRex.Interfaces
{
    /// <summary>
    /// Files kept by the platform: settings and licence text, product images and saved
    /// signatures.
    /// </summary>
    public interface IFileOperation
    {
        event EventHandler<DownloadEventArgs> OnFileDownloaded;
        Task<string> DownloadImage(string serverFilePath, bool reload);
        bool FileExists(string fileName);
        string GetImageFolder();
        Task<string> LoadTextAsync(string fileName);
        Task SaveTextAsync(string fileName, string text);
        Task DeleteAsync(string fileName);
        void WriteStreamToFile(MemoryStream stream, string fileName);
    }
}
