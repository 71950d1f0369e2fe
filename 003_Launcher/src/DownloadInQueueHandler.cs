/*
 * Parameterless callback signature for a download placed in a waiting queue.
 */
namespace Launcher
{
    public delegate void DownloadInQueueHandler();
}
