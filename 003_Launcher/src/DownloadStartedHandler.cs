/*
 * Parameterless callback signature raised when a download begins.
 */
namespace Launcher
{
    public delegate void DownloadStartedHandler();
}
