using System;

namespace Launcher.Updater
{
    /// <summary>
    /// Runs update checks and downloads; results arrive through UpdateCheckDone, not through return
    /// values.
    /// </summary>
    public interface IUpdater : IDisposable
    {
        /// <summary>
        /// Возникает при получении результатов проверки обновлений
        /// </summary>
        event Action<UpdateInfo> UpdateCheckDone;

        /// <summary>
        /// Создает проверяющий процесс
        /// </summary>
        /// <param name="url">Ссылка на файл с обновлениями</param>
        /// <param name="caller">Кто зарегестрировал обновление</param>
        /// <param name="is_ftp">Используется ли ФТП в запросе</param>
        /// <param name="ftp_login">логин для фтп сервера</param>
        /// <param name="ftp_password">пароль для фтп сервера</param>
        void CheckUpdate(string url, UpdateOwner caller = UpdateOwner.Launcher, bool is_ftp = false, string ftp_login = null, string ftp_password = null);

        /// <summary>
        /// Запускает процесс загрузки обновлений
        /// </summary>
        /// <returns></returns>
        bool DownloadUpdate();
    }
}
