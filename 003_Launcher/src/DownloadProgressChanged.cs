/*
 * Callback signature reporting progress as the bytes received so far and a percent.
 */
namespace Launcher
{
    public delegate void DownloadProgressChanged(long bytes, float percent);
}
