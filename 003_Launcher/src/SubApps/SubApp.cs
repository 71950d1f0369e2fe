using Launcher;
using OverlaySystem;

namespace Launcher.SubApps
{
    internal class SubApp : SubAppBase
    {
        /// <summary>
        /// Created up front, so MainInfo is never null, and only this class can replace it.
        /// </summary>
        public SubAppInfo MainInfo { get; private set; } = new SubAppInfo();

        public SubAppViewModel ViewModel { get;private set; } = new SubAppViewModel();

        /// <summary>
        /// The sub-application's UID, which names its product block.
        /// </summary>
        public string Id => MainInfo.UID;

        public OverlaySettings OverlayContent { get; set; }

    }
}
