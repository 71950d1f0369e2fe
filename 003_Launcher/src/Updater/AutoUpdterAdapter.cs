/*
 * Wraps the static AutoUpdater so update checks and downloads go through an instance. CheckUpdate
 * records who asked and starts a check. The library then raises ParseUpdateInfoEvent, and the
 * handler here parses the remote XML "item" element, compares versions, keeps the resulting
 * UpdateInfoEventArgs for DownloadUpdate and raises UpdateCheckDone with an UpdateInfo. The
 * handlers sit on static events, so every live adapter sees each response, and the
 * owner/last-caller check drops responses this adapter did not request. Dispose unsubscribes, and
 * after it CheckUpdate and DownloadUpdate throw.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using AutoUpdaterDotNET;


namespace Launcher.Updater
{
    // Адаптер для загрузок
    public sealed class AutoUpdaterAdapter : IUpdater, IDisposable
    {
        public Version CompareVersion
        {
            get { return this.m_compare_version; }
        }

        // ctor
        // compare_version - сравниваемая версия (может быть null)
        // is_net_migration - true если версия с миграцией на .NET Core, иначе false
        
        public AutoUpdaterAdapter(Version compare_version = null, bool is_net_migration = false,
            UpdateOwner owner = UpdateOwner.Launcher)
        {
            // инициализация
            this.m_compare_version = compare_version;
            this.m_is_net_migration = is_net_migration;
            
            // These are static library settings shared by the whole process, and each new adapter
            // sets them again.
            AutoUpdater.RunUpdateAsAdmin = true;
            AutoUpdater.Synchronous = true;
            // Static events hold a reference to this adapter until Dispose removes the handlers.
            AutoUpdater.ParseUpdateInfoEvent += this.AutoUpdater_ParseUpdateInfoEvent;
            AutoUpdater.CheckForUpdateEvent += this.AutoUpdater_HasUpdateEvent;
            this.m_owner = owner;
            
        }
        
        // обработчик события получения информации о доступных обновлениях
        private void AutoUpdater_ParseUpdateInfoEvent(ParseUpdateInfoEventArgs a)
        {
            UpdateInfo event_args_info = null;
            
            try
            {
                // A response not requested by this adapter's owner is dropped without setting
                // a.UpdateInfo or raising UpdateCheckDone.
                if (this.m_owner != this.m_last_caller) // если это событие пришло не от того кто делал запрос
                {
                    this.m_last_caller = UpdateOwner.None;
                    return;
                }
                
                // инициализация
                this.m_last_caller = UpdateOwner.None;
                Version new_version = new Version("0.0.0.0");
                bool is_update_required = false;
                Mandatory mandatory = new Mandatory {UpdateMode = Mode.Normal};
                string download_url = String.Empty;
                Version mandatory_version = new Version("0.0.0.0");
                
                // парсинг ответа
                XmlDocument xml_document = new XmlDocument();
                // A null resolver keeps LoadXml from fetching external resources named in the
                // response.
                xml_document.XmlResolver = null;
                xml_document.LoadXml(a.RemoteData);

                string item_elt_name = "item";
                // Only the presence of the element counts, not its text. A missing item element
                // gives a NullReferenceException here, which the catch turns into an empty result.
                bool is_net_migration = xml_document[item_elt_name].GetElementsByTagName("is_net_migration").Count > 0;
                // This throws when the response's flag differs from the adapter's flag, so each
                // adapter handles only its own kind of description.
                if (is_net_migration && !this.m_is_net_migration || !is_net_migration && this.m_is_net_migration)
                {
                    // описание не для этого адаптера: ответ без информации об обновлении (см. catch)
                    throw new InvalidDataException("is_net_migration mismatch");
                }

                new_version = new Version(xml_document[item_elt_name]["version"].InnerText);
                // bool.Parse accepts only true or false in any letter case. Other text throws and
                // ends in the catch.
                is_update_required = bool.Parse(xml_document[item_elt_name]["mandatory"].InnerText);
                mandatory.Value = is_update_required;
                download_url = xml_document[item_elt_name]["url"].InnerText;

                try
                {
                    mandatory_version = new Version(xml_document[item_elt_name]["mandatory_version"].InnerText);
                    mandatory.MinimumVersion = mandatory_version.ToString();
                }
                catch(Exception)
                {
                }
                
                // With no compare version given, the running program's entry assembly version is
                // used.
                Version compare_version = this.m_compare_version ?? Assembly.GetEntryAssembly().GetName().Version;
                
                bool is_update_available = new_version.CompareTo(compare_version) > 0;
                bool is_update_mandatory = is_update_available && (is_update_required || mandatory_version.CompareTo(compare_version) > 0);

                event_args_info = new UpdateInfo(is_update_available, is_update_mandatory, new_version);
                a.UpdateInfo = new UpdateInfoEventArgs() 
                {
                    CurrentVersion = new_version.ToString(),
                    Mandatory = mandatory,
                    DownloadURL = download_url,
                    InstalledVersion = compare_version,
                    IsUpdateAvailable = is_update_available
                }; 
                // Kept so that DownloadUpdate can use the result of the last check.
                this.m_update_info = a.UpdateInfo;
            }
            catch(Exception)
            {
                // The parameterless UpdateInfo leaves IsUpdateInfoAvailable false, which tells a
                // failed or mismatched parse apart from "no update".
                event_args_info = new UpdateInfo();

                a.UpdateInfo = new UpdateInfoEventArgs();
                this.m_update_info = a.UpdateInfo;
            }
            
            // Raised on both the success path and the failure path.
            this.UpdateCheckDone?.Invoke(event_args_info);
        }
        
        private void AutoUpdater_HasUpdateEvent(UpdateInfoEventArgs a)
        {  
        }

        public event Action<UpdateInfo> UpdateCheckDone;

        public void CheckUpdate(string url, UpdateOwner caller = UpdateOwner.Launcher, bool is_ftp = false, string ftp_login = null, string ftp_password = null)
        {
            // Set before the check starts, so the handler can match the response to this caller.
            this.m_last_caller = caller; // запоминаем кто пришлет результаты
            
            if (this.m_is_disposed)
            {
                throw new ObjectDisposedException("AutoUpdaterAdapter");
            }

            if (!is_ftp)
            {
                AutoUpdater.Start(url);
                try
                {
                    // After the check, an existing local file at url is deleted, and any failure
                    // to delete it is ignored.
                    if (File.Exists(url))
                    {
                        File.Delete(url);
                    }
                }
                catch
                {
                }
            }
            else
            {
                // The FTP login and password are passed to the library as credentials.
                AutoUpdater.Start(url, new System.Net.NetworkCredential(ftp_login, ftp_password));
            }

        }

        /// <summary>
        /// Passes the info stored by the last parse to the library and returns the library's
        /// result. Before any check, this is the empty default object.
        /// </summary>
        public bool DownloadUpdate()
        {
            if (this.m_is_disposed)
            {
                throw new ObjectDisposedException("AutoUpdaterAdapter");
            }
            
            // Загрузка обновлений
            return AutoUpdater.DownloadUpdate(this.m_update_info);
        }
        
        public void Dispose()
        {
            this.m_is_disposed = true;
            // Removes both handlers so this adapter no longer reacts to the library's events.
            AutoUpdater.ParseUpdateInfoEvent -= this.AutoUpdater_ParseUpdateInfoEvent;
            AutoUpdater.CheckForUpdateEvent -= this.AutoUpdater_HasUpdateEvent;
        }
        
        private readonly Version m_compare_version;
        private bool m_is_net_migration;
        private UpdateOwner m_owner;
        private UpdateOwner m_last_caller;
        private bool m_is_disposed = false;
        /// <summary>
        /// Initialised so that DownloadUpdate never passes null, even before a check.
        /// </summary>
        private UpdateInfoEventArgs m_update_info = new UpdateInfoEventArgs();
    }

    // Класс для хранения информации о доступности обновлений
    public sealed class UpdateInfo
    {
        /// <summary>
        /// All flags stay false and NewVersion stays null. This is the form used when a check
        /// yields no information.
        /// </summary>
        public UpdateInfo() { }
        public UpdateInfo(bool is_update_available, bool is_update_required, Version new_version)
        {
            this.m_is_update_info_available = true;
            this.m_is_update_available = is_update_available;
            this.m_is_update_required = is_update_required;
            this.m_new_version = new_version ?? throw new ArgumentNullException("new_version");
        }

        /// <summary>
        /// This is true only for objects built by the three-argument constructor.
        /// </summary>
        internal bool IsUpdateInfoAvailable
        {
            get { return this.m_is_update_info_available; }
        }

        public bool IsUpdateAvailable
        { 
            get { return this.m_is_update_available; } 
        }
        
        public bool IsUpdateRequired
        { 
            get { return this.m_is_update_required; } 
        }
        
        public Version NewVersion
        { 
            get { return this.m_new_version; } 
        }

        private readonly bool m_is_update_info_available = false;
        private readonly bool m_is_update_available = false;
        private readonly bool m_is_update_required = false;
        private readonly Version m_new_version = null;
    }

}
