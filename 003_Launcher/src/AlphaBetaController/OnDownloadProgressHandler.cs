/*
 * Callback signature for each progress report, carrying one DownloadProgressInfo.
 */
namespace Launcher.AlphaBetaController
{
    public delegate void OnDownloadProgressHandler(DownloadProgressInfo info);
}
