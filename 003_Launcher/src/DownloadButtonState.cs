namespace Launcher
{
    /// <summary>
    /// State of a download button.
    /// </summary>
    public enum DownloadButtonState
    {
        /// <summary>
        /// no action
        /// </summary>
        Normal,
        /// <summary>
        /// in download progress
        /// </summary>
        Downloading,
        /// <summary>
        /// download completed
        /// </summary>
        Completed,
        /// <summary>
        /// download is waiting in queue
        /// </summary>
        InQueue,
        /// <summary>
        /// error downloading
        /// </summary>
        Error
    }
}
