/*
 * Contract for controlling CScalp: closing it, starting it, and querying its Alpha and Beta
 * version state.
 */
namespace Launcher.Updater
{
    interface ICScalpController
    {
        void CloseCS();
        void StartCS();
        bool GetAlphaVersion(out NetVersionInfo info);
        bool AppHasAlpha(out VersionInfo version, out bool isInstalled);
        bool AppHasBeta();
    }
}
