using System;

namespace Launcher
{
    public static class UrlHelper
    {
        /// <summary>
        /// Resolves path against baseUrl; an absolute path is returned as it is, and an empty one
        /// stays empty so callers can fall back to another image.
        /// </summary>
        public static string Combine(string baseUrl, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            return new Uri(new Uri(baseUrl), path).AbsoluteUri;
        }
    }
}
