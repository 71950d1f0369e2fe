using System;
using System.IO.Compression;

namespace Launcher.AlphaBetaController
{
    public static class ExtensionMethod
    {
        /// <summary>
        /// A directory entry has an empty Name and a FullName ending in a slash; either slash style
        /// is accepted.
        /// </summary>
        public static bool IsDirectory(this ZipArchiveEntry entry)
        {
            if (string.IsNullOrEmpty(entry.Name) && (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\")))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The resource holds its address list in a hidden (packed) form that is not unpacked here,
        /// so the result is always null and callers use their own plain addresses.
        /// </summary>
        public static string[] ExUnpackFileFTP(this string packed)
        {
            return null;
        }

    }
}
