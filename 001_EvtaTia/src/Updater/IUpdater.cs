using System;

namespace EvtaTia.Updater
{
    /// <summary>
    /// Checks for updates and downloads them; check results arrive through <see cref="UpdateCheckDone"/>.
    /// </summary>
    public interface IUpdater : IDisposable
    {
        event Action<UpdateInfo> UpdateCheckDone;
        void CheckUpdate(string url, bool is_ftp = false, string ftp_login = null, string ftp_password = null);
        /// <returns>True on success.</returns>
        bool DownloadUpdate();
    }
}
