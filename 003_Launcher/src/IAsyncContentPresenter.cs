/*
 * Contract exposing a SubAppInfo, its view model and settable overlay settings.
 */
using OverlaySystem;

namespace Launcher
{
    internal interface IAsyncContentPresenter
    {
        SubAppInfo App { get; }
        SubAppViewModel ViewModel { get; }
        OverlaySettings OverlaySettings { get; set; }
    }
}
