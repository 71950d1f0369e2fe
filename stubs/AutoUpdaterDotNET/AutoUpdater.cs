// Stand-in for AutoUpdater.NET (namespace AutoUpdaterDotNET), which NuGet does not serve here.
// Written from the callers in 001_EvtaTia/src/Updater and 003_Launcher/src/Updater; only the members
// they use. It has no UI: Start reads the update-info text and hands it to ParseUpdateInfoEvent,
// DownloadUpdate downloads the installer and starts it.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace AutoUpdaterDotNET
{
    public enum Mode
    {
        Normal
    }

    public class Mandatory
    {
        public bool Value { get; set; }
        public string MinimumVersion { get; set; }
        public Mode UpdateMode { get; set; }
    }

    public class UpdateInfoEventArgs : EventArgs
    {
        public bool IsUpdateAvailable { get; set; }
        public string DownloadURL { get; set; }
        public string[] MirrorsURL { get; set; }
        public string CurrentVersion { get; set; }
        public Version InstalledVersion { get; set; }
        public Mandatory Mandatory { get; set; }
    }

    public class ParseUpdateInfoEventArgs : EventArgs
    {
        public ParseUpdateInfoEventArgs(string remote_data)
        {
            RemoteData = remote_data;
        }
        public string RemoteData { get; }
        public UpdateInfoEventArgs UpdateInfo { get; set; }
    }

    public delegate void ParseUpdateInfoHandler(ParseUpdateInfoEventArgs args);
    public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

    public static class AutoUpdater
    {
        #region Settings
        /// <summary>Start the installer elevated (Windows "runas").</summary>
        public static bool RunUpdateAsAdmin;
        /// <summary>Start runs the check before it returns.</summary>
        public static bool Synchronous;
        /// <summary>Check the downloaded installer against the announced length; remove it when short.</summary>
        public static bool CheckFilesAndRollingBackEnabled;
        /// <summary>File the updater appends its log lines to (none when null).</summary>
        public static string LogPath;
        #endregion

        public static event ParseUpdateInfoHandler ParseUpdateInfoEvent;
        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        #region Check
        /// <summary>
        /// Reads the update info from an http(s)/ftp url or a local file and raises
        /// <see cref="ParseUpdateInfoEvent"/>, then <see cref="CheckForUpdateEvent"/> with the parsed info.
        /// </summary>
        public static void Start(string url, NetworkCredential credential = null)
        {
            if (Synchronous)
            {
                Check(url, credential);
            }
            else
            {
                Task.Run(() => Check(url, credential));
            }
        }

        private static void Check(string url, NetworkCredential credential)
        {
            string remote_data;
            try
            {
                using (var reader = new StreamReader(Open(url, credential, out _)))
                {
                    remote_data = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Log($"Start: cannot read {url}; {ex.Message}");
                return;
            }
            var args = new ParseUpdateInfoEventArgs(remote_data);
            ParseUpdateInfoEvent?.Invoke(args);
            CheckForUpdateEvent?.Invoke(args.UpdateInfo);
        }
        #endregion

        #region Download
        /// <summary>
        /// Downloads <see cref="UpdateInfoEventArgs.DownloadURL"/> (then the mirrors, in order) and starts it.
        /// </summary>
        /// <returns>True when the installer was downloaded and started.</returns>
        public static bool DownloadUpdate(UpdateInfoEventArgs args)
        {
            var urls = new[] { args?.DownloadURL }.Concat(args?.MirrorsURL ?? Array.Empty<string>())
                .Where(u => !string.IsNullOrWhiteSpace(u));
            foreach (var url in urls)
            {
                string path = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
                try
                {
                    long length;
                    using (var source = Open(url, null, out length))
                    using (var file = File.Create(path))
                    {
                        source.CopyTo(file);
                    }
                    if (CheckFilesAndRollingBackEnabled && length >= 0 && new FileInfo(path).Length != length)
                    {
                        File.Delete(path);
                        Log($"DownloadUpdate: {url} incomplete, removed");
                        continue;
                    }
                    if (!OperatingSystem.IsWindows())
                    {
                        File.SetUnixFileMode(path, File.GetUnixFileMode(path) | UnixFileMode.UserExecute);
                    }
                    Process.Start(new ProcessStartInfo(path)
                    {
                        UseShellExecute = true,
                        // "runas" elevates on Windows only; other systems refuse any verb.
                        Verb = RunUpdateAsAdmin && OperatingSystem.IsWindows() ? "runas" : null
                    });
                    Log($"DownloadUpdate: started {path}");
                    return true;
                }
                catch (Exception ex)
                {
                    Log($"DownloadUpdate: {url} failed; {ex.Message}");
                }
            }
            return false;
        }
        #endregion

        #region Helpers
        private static Stream Open(string url, NetworkCredential credential, out long length)
        {
            // WebRequest serves http(s), ftp and local file paths alike.
            var request = WebRequest.Create(url);
            request.Credentials = credential;
            var response = request.GetResponse();
            length = response.ContentLength;
            return response.GetResponseStream();
        }

        private static void Log(string message)
        {
            if (LogPath != null)
            {
                File.AppendAllText(LogPath, $"{DateTime.Now:O} {message}{Environment.NewLine}");
            }
        }
        #endregion
    }
}
