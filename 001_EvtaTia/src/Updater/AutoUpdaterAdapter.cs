/*
 * Wraps the static AutoUpdater.NET API behind IUpdater: the constructor sets process-wide
 * AutoUpdater options and subscribes to its events, CheckUpdate starts a check, and the parse
 * handler reads the returned XML itself to decide availability and mandatoriness. The parsed
 * arguments are kept in m_Args so a later DownloadUpdate installs the version just found, and
 * UpdateCheckDone reports each outcome to the caller. Because the options and events are static,
 * they apply to the whole process; Dispose unsubscribes so a discarded adapter stops receiving
 * parse callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml;

namespace EvtaTia.Updater
{
    /// <summary>
    /// Adapter for AutoUpdater.NET library.
    /// </summary>
    public sealed class AutoUpdaterAdapter : IUpdater, IDisposable
    {
        #region PRIVATE
        /// <summary>
        /// Starts as empty arguments so DownloadUpdate has a value before any check; every parse,
        /// successful or not, replaces it.
        /// </summary>
        private AutoUpdaterDotNET.UpdateInfoEventArgs m_Args = new AutoUpdaterDotNET.UpdateInfoEventArgs();
        private readonly Version m_CompareVersion;
        #endregion
        /// <summary>
        /// Version the available update is compared with.
        /// </summary>
        public Version CompareVersion
        {
            get { return m_CompareVersion; }
        }
        #region ABSTRACT IUpdater METHODS
        /// <summary>
        /// Constructor with <see cref="AutoUpdaterDotNET.AutoUpdater"/> settings presets.
        /// </summary>
        public AutoUpdaterAdapter(Version compare_version = null, string log_path = null)
        {
            // Null means the entry assembly's version is used for each comparison.
            m_CompareVersion = compare_version;
            // Some defaults.
            AutoUpdaterDotNET.AutoUpdater.RunUpdateAsAdmin = true;
            // These are static library settings, so they stay in force for every AutoUpdater use
            // in the process, not just this adapter.
            AutoUpdaterDotNET.AutoUpdater.Synchronous = true;
            AutoUpdaterDotNET.AutoUpdater.CheckFilesAndRollingBackEnabled = true;
            if (log_path != null)
            {
                AutoUpdaterDotNET.AutoUpdater.LogPath = log_path;
            }
            // Handlers.
            AutoUpdaterDotNET.AutoUpdater.ParseUpdateInfoEvent += OnParseUpdateInfoEvent;
            // Static events: every adapter instance that is alive adds its own subscription.
            AutoUpdaterDotNET.AutoUpdater.CheckForUpdateEvent += OnCheckForUpdateEvent;
        }
        /// <summary>
        /// Raised from the parse handler once per reply, with a default UpdateInfo when the XML
        /// couldn't be parsed.
        /// </summary>
        public event Action<UpdateInfo> UpdateCheckDone;

        private void OnParseUpdateInfoEvent(AutoUpdaterDotNET.ParseUpdateInfoEventArgs args)
        {
            UpdateInfo info;
            try
            {
                Version LAST_VERSION = new Version("0.0.0.0");
                bool MANDATORY = false;
                AutoUpdaterDotNET.Mandatory M = new AutoUpdaterDotNET.Mandatory()
                {
                    UpdateMode = AutoUpdaterDotNET.Mode.Normal,
                };
                string URL = string.Empty;
                string[] MIRRORS = Array.Empty<string>(); 
                Version MIN_VERSION = new Version("0.0.0.0");

                XmlDocument xml = new XmlDocument();
                // RemoteData is the text AutoUpdater downloaded; malformed XML, a missing version,
                // mandatory or url element, or a bad version string all jump to the outer catch.
                xml.LoadXml(args.RemoteData);

                var xItem = "item";
                // xml["item"] is the document's root element named item, so the feed must have
                // item as its root.
                LAST_VERSION = new Version(xml[xItem]["version"].InnerText);
                // bool.Parse accepts only true or false, case-insensitive and trimmed; a value
                // such as 1 throws and the reply is treated as unparseable.
                MANDATORY = bool.Parse(xml[xItem]["mandatory"].InnerText);
                M.Value = MANDATORY;
                URL = xml[xItem]["url"].InnerText.Trim();
                MIRRORS = ReadMirrors(xml[xItem]).ToArray();
                try
                {
                    MIN_VERSION = new Version(xml[xItem]["mandatory_version"].InnerText);
                    M.MinimumVersion = MIN_VERSION.ToString();
                }
                catch (Exception) { }

                var compare_version = m_CompareVersion != null ? m_CompareVersion : Assembly.GetEntryAssembly().GetName().Version;

                bool is_available = LAST_VERSION.CompareTo(compare_version) > 0;
                bool is_mandatory = is_available && (MANDATORY || MIN_VERSION.CompareTo(compare_version) > 0);

                info = new UpdateInfo(is_available, is_mandatory, LAST_VERSION);
                // Replacing UpdateInfo supplies the library with these values, including
                // InstalledVersion and IsUpdateAvailable taken from the comparison above.
                args.UpdateInfo = new AutoUpdaterDotNET.UpdateInfoEventArgs()
                {
                    CurrentVersion = LAST_VERSION.ToString(),
                    Mandatory = M,
                    DownloadURL = URL,
                    MirrorsURL = MIRRORS,
                    // Set current installed version for AutoDownloader.
                    InstalledVersion = compare_version,
                    // Force set update avaliability.
                    IsUpdateAvailable = is_available
                };
                m_Args = args.UpdateInfo;
            }
            catch(Exception)
            {
                // On any parse failure the caller still gets a callback, and m_Args is reset so a
                // later download can't reuse an earlier check's data.
                info = new UpdateInfo();
                args.UpdateInfo = new AutoUpdaterDotNET.UpdateInfoEventArgs();
                m_Args = args.UpdateInfo;
            }

            UpdateCheckDone?.Invoke(info);
        }
        private void OnCheckForUpdateEvent(AutoUpdaterDotNET.UpdateInfoEventArgs args)
        {
            // Default.
            // Do not use...
        }
        /// <summary>
        /// Reads xml root and returns list mirrors.
        /// </summary>
        /// <param name="root">XML root node.</param>
        /// <returns>List of updates' urls.</returns>
        private List<string> ReadMirrors(XmlNode root)
        {
            List<string> mirros = new List<string>();
            // A null node at any level gives an empty list instead of an exception, since mirrors
            // are optional.
            if (root == null)
            {
                return mirros;
            }
            XmlNode mirrors = root["mirrors"];
            if (mirrors == null)
            {
                return mirros;
            }
            var mirror_nodes = mirrors.SelectNodes("mirror");
            if (mirror_nodes == null)
            {
                return mirros;
            }
            // Main loop.
            foreach (XmlNode node in mirror_nodes)
            {
                if (node != null)
                {
                    string url = node.InnerText;
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        url = url.Trim();
                        // Check existance.
                        if (!mirros.Contains(url, StringComparer.OrdinalIgnoreCase))
                        {
                            mirros.Add(url);
                        }
                    }
                }// No node - skip.
            }
            return mirros;
        }
        /// <summary>
        /// Checks for updates.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="is_ftp"></param>
        /// <param name="ftp_login"></param>
        /// <param name="ftp_password"></param>
        public void CheckUpdate(
            string url,
            bool is_ftp = false,
            string ftp_login = null,
            string ftp_password = null)
        {
            // Each public operation throws ObjectDisposedException after Dispose.
            if(m_bDisposed)
            {
                throw new ObjectDisposedException("AutoUpdaterAdapter");
            }
            if (is_ftp)
            {
                AutoUpdaterDotNET.AutoUpdater.Start(url,
                    new NetworkCredential(ftp_login, ftp_password));
            }
            else
            {
                // UpdateService may pass a downloaded temporary XML path here; once Start returns,
                // that local file is deleted and deletion errors are ignored. For a web URL
                // File.Exists is false and nothing is deleted.
                AutoUpdaterDotNET.AutoUpdater.Start(url);
                // Delete local updates file.
                try
                {
                    if (System.IO.File.Exists(url))
                    {
                        System.IO.File.Delete(url);
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Downloads and install new version.
        /// </summary>
        /// <returns>True on success.</returns>
        public bool DownloadUpdate()
        {
            if (m_bDisposed)
            {
                throw new ObjectDisposedException("AutoUpdaterAdapter");
            }
            // Uses the arguments from the most recent parse, or the empty initial ones if no check
            // has completed.
            return AutoUpdaterDotNET.AutoUpdater.DownloadUpdate(m_Args);
        }
        #endregion
        #region IDisposable
        private bool m_bDisposed;
        public void Dispose()
        {
            m_bDisposed = true;
            AutoUpdaterDotNET.AutoUpdater.ParseUpdateInfoEvent -= OnParseUpdateInfoEvent;
            AutoUpdaterDotNET.AutoUpdater.CheckForUpdateEvent -= OnCheckForUpdateEvent;
        }
        #endregion
    }
}
