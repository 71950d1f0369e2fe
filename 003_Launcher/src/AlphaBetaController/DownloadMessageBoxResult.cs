/*
 * Outcome handed back by the download window: success flag, cancel flag and path of the downloaded
 * exe.
 */
namespace Launcher.AlphaBetaController
{
    public struct DownloadMessageBoxResult
    {
        public bool SuccessDownloaded;
        public bool DownloadedCancel;
        public string PathToDownloadedExe;
    }
}
