/*
 * Parses .NET runtime version strings into a comparable Version, treating any string
 * System.Version cannot parse as a preview and keeping its leading major.minor.build.
 */
using System;
using System.Text.RegularExpressions;

namespace Launcher.Updater
{
    public class NetVersionInfo : IComparable<NetVersionInfo>
    {
        public Version Version { get; set; } = new Version();
        public bool IsPreview { get; set; }

        public NetVersionInfo(int major, int minor, int build)
        {
            this.Version = new Version(major, minor, build);
        }

        public NetVersionInfo(string version)
        {
            Version v;
            // E.g. "8.0.1" parses here directly; "9.0.0-preview.1" fails and becomes 9.0.0 with
            // IsPreview set.
            if (Version.TryParse(version, out v))
            {
                IsPreview = false;
                Version = v;
            }
            else
            {
                IsPreview= true;
                var match = Regex.Match(version, @"^\d+\.\d+\.\d+");
                // With no leading three-part number, Version stays 0.0, so such a runtime sorts
                // below every numbered one.
                if(match.Success)
                {
                    Version = new Version(match.Value);
                }
            }
        } 

        /// <summary>
        /// For that preview example this gives "9.0.0 Preview".
        /// </summary>
        public string DisplayName => IsPreview ? $"{Version} Preview" : Version + "";

        public int CompareTo(NetVersionInfo other)
        {
            if (other == null) return 1;
            // IsPreview is ignored, so a preview compares equal to the release with the same
            // numbers; null sorts below any instance.
            return Version.CompareTo(other.Version);
        }
    }
}
