/*
 * Callback signature for overlays having closed, passing the sender.
 */
namespace Launcher
{
    public delegate void OnOverlaysClosedHandler(object sender);
}
