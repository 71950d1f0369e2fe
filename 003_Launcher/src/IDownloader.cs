/*
 * Declares the contract for a queued download service. Callers add requests, set the target
 * directory, speed limit and debug mode, then start or stop processing, and observe queue changes,
 * progress, start, completion and errors through events.
 */
using OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;

namespace Launcher
{
    interface IDownloader
    {
        string DownloadDirectory { get; set; }
        /// <summary>
        /// Typed as object, so callers must cast it to whatever client type an implementation
        /// stores.
        /// </summary>
        object Client { get; set; }
        ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF Downloader { get; set; }
        bool DebugMode { get; set; }

        void Add(IDownloadRequest item);

        event ProviderRecivedRequest OnQueueUpdate;

        event DownloadProgressChanged OnDownloadProgressChanged;

        event DownloadInQueueHandler OnDownloadQueue;

        event DownloadStartedHandler OnDownloadStarted;

        event DownloadCompletedHandler OnDownloadCompleted;

        event DownloadErrorHandler OnDownloadError;

        void SetSpeedLimit(long bytes, float seconds);

        void Start();

        void Stop();

        void SetDirectory(string path);

        void ClearQueue();
    }
}
