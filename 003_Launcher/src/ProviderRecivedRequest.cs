/*
 * Callback signature for a received download request, carrying its ID.
 */
namespace Launcher
{
    public delegate void ProviderRecivedRequest(string ID, IDownloadRequest request);
}
