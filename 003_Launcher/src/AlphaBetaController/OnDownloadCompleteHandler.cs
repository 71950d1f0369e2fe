/*
 * Callback signature for a finished download, carrying a success flag and the file path.
 */
namespace Launcher.AlphaBetaController
{
    public delegate void OnDownloadCompleteHandler(bool success, string path);
}
