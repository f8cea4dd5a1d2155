using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using BrineRex.Interfaces;

namespace BrineRex.Droid.Helpers
{
    /// <summary>
    /// Files in the app-data folder, where SqliteService keeps the database: settings and licence
    /// text, signature images, and product images downloaded into its "images" folder.
    /// </summary>
    internal class FileOperation : IFileOperation
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Raised after each image download, possibly on a worker thread: whether the image was saved.
        /// </summary>
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        private static string CreatePathToFile(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), fileName);
        }

        /// <summary>
        /// Saves the image under its file name in the image folder and returns that path. An image
        /// saved before is not fetched again unless reload is set. If the download fails, the
        /// server path is returned.
        /// </summary>
        public async Task<string> DownloadImage(string serverFilePath, bool reload)
        {
            var localPath = Path.Combine(GetImageFolder(), Path.GetFileName(serverFilePath));
            if (reload || !File.Exists(localPath))
            {
                try
                {
                    var bytes = await client.GetByteArrayAsync(serverFilePath).ConfigureAwait(false);
                    File.WriteAllBytes(localPath, bytes);
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(true));
                }
                catch
                {
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false));
                    return serverFilePath;
                }
            }
            return localPath;
        }

        public bool FileExists(string fileName)
        {
            return File.Exists(CreatePathToFile(fileName));
        }

        public string GetImageFolder()
        {
            var folder = CreatePathToFile("images");
            Directory.CreateDirectory(folder);
            return folder;
        }

        // The text calls run on a worker thread, so callers may block on them (.Wait(), .Result)
        // from the main thread.
        public Task<string> LoadTextAsync(string fileName)
        {
            return Task.Run(() => File.ReadAllText(CreatePathToFile(fileName)));
        }

        public Task SaveTextAsync(string fileName, string text)
        {
            return Task.Run(() => File.WriteAllText(CreatePathToFile(fileName), text));
        }

        public Task DeleteAsync(string fileName)
        {
            return Task.Run(() => File.Delete(CreatePathToFile(fileName)));
        }

        public void WriteStreamToFile(MemoryStream stream, string fileName)
        {
            File.WriteAllBytes(CreatePathToFile(fileName), stream.ToArray());
        }
    }
}
