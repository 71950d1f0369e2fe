/*
 * Plain data record for one sub-application: an identifier, plus a path and version for each of
 * its current, old, alpha and beta builds.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Launcher
{
    public class SubAppInfo
    {
        public string UID { get; set; }
        public string Path { get; set; }
        public System.Version Version { get; set; }

        public string OldPath { get; set; }
        public System.Version OldVersion { get; set; }

        public string AlphaPath { get; set; }
        public System.Version AlphaVersion { get; set; }
        /// <summary>
        /// Only the alpha and beta builds carry a download-needed flag; the old build has none.
        /// </summary>
        public bool AlphaNeedDownload { get; set; }

        public string BetaPath { get; set; }
        public System.Version BetaVersion { get; set; }
        public bool BetaNeedDownload { get; set; }
    }

}
