namespace EvtaTia.Updater
{
    /// <summary>
    /// Result of check url parallel task.
    /// </summary>
    internal class UpdaterUrlCheckResult
    {
        public int Index { get; set; }
        public string OriginalUrl { get; set; }
        /// <summary>
        /// Null for ftp urls, which are not copied locally.
        /// </summary>
        public string LocalXmlPath { get; set; }
    }
}
