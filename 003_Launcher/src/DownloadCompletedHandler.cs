/*
 * Callback signature raised with the path of a finished download.
 */
namespace Launcher
{
    public delegate void DownloadCompletedHandler(string path);
}
