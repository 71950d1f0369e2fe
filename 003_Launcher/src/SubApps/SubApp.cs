/*
 * Bundles a sub-app's version info and view model, both created when the object is built and
 * settable only internally, with assignable overlay settings.
 */
using Launcher;
using OverlaySystem;

namespace Launcher.SubApps
{
    internal class SubApp : SubAppBase
    {
        public SubAppInfo MainInfo { get; private set; } = new SubAppInfo();

        public SubAppViewModel ViewModel { get;private set; } = new SubAppViewModel();

        public OverlaySettings OverlayContent { get; set; }

    }
}
