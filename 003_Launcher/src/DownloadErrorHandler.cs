/*
 * Parameterless callback signature for a download that ended in error.
 */
namespace Launcher
{
    public delegate void DownloadErrorHandler();
}
