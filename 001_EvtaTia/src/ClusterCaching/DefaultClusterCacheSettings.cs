using System;
using System.IO;

namespace EvtaTia.Service.ClusterCaching
{
    /// <summary>
    /// Where the cluster databases live: one folder per instrument under the cache directory.
    /// </summary>
    public static class DefaultClusterCacheSettings
    {
        /// <summary>Folder holding the cache directories; defaults to the user's local application data.</summary>
        public static string RootDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvtaTia");

        public static string GetClustersCacheDirectory() => Path.Combine(RootDirectory, "ClustersCache");

        /// <summary>The folder used by earlier versions; removed in the background at start.</summary>
        public static string GetOldClustersCacheDirectory() => Path.Combine(RootDirectory, "Clusters");

        public static string GetRelativeClusterDbDataDir(string directoryName)
            => Path.Combine(GetClustersCacheDirectory(), directoryName);
    }
}
