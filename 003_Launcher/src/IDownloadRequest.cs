/*
 * Contract for a download request: URL, save path, progress display, folder opening and tray
 * notification options.
 */
namespace Launcher
{
    public interface IDownloadRequest
    {
        string Url { get; set; }
        bool AutoOpenFolder { get; set; }
        bool NeedProgress { get; set; }
        NotifyTrayType NotifiToTray { get; set; }
        string SavePath { get; set; }
    }
}
