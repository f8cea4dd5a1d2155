using System;
namespace BrineRex.Interfaces
{
    /// <summary>
    /// Event data that carries only whether the downloaded file was saved, so handlers can branch
    /// on that one flag.
    /// </summary>
    public class DownloadEventArgs: EventArgs
    {
        /// <summary>
        /// indicates download event
        /// </summary>
        public bool FileSaved;

        /// <summary>
        /// download event argument
        /// </summary>
        /// <param name="fileSaved">flag indicating the file saved status</param>
        public DownloadEventArgs(bool fileSaved)
        {
            FileSaved = fileSaved;
        }
    }
}
