using System;

namespace EvtaTia.Updater
{
    /// <summary>
    /// Result of an update check.
    /// </summary>
    public sealed class UpdateInfo
    {
        #region PRIVATE
        private readonly bool m_bInfoAvailable;
        private readonly bool m_bUpdateAvailable;
        private readonly bool m_bUpdateRequired;
        private readonly Version m_NewVersion;
        #endregion
        /// <summary>
        /// No update information (the check failed).
        /// </summary>
        public UpdateInfo() { }
        /// <summary>
        /// Only this constructor sets IsInfoAvailable, and new_version must not be null.
        /// </summary>
        public UpdateInfo(bool is_update_available, bool is_update_required, Version new_version)
        {
            m_bInfoAvailable = true;
            m_bUpdateAvailable = is_update_available;
            m_bUpdateRequired = is_update_required;
            m_NewVersion = new_version ?? throw new ArgumentNullException(nameof(new_version));
        }
        /// <summary>
        /// From the parameterless constructor this is false, the other flags are false and
        /// NewVersion is null. Check this before the others.
        /// </summary>
        public bool IsInfoAvailable { get { return m_bInfoAvailable; } }
        public bool IsUpdateAvailable { get { return m_bUpdateAvailable; } }
        /// <summary>
        /// Nothing here ties this flag to IsUpdateAvailable.
        /// </summary>
        public bool IsUpdateRequired { get { return m_bUpdateRequired; } }
        public Version NewVersion { get { return m_NewVersion; } }
    }
}
