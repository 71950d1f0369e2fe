using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using Launcher;
using Launcher.Service;
using Launcher.Services;
using ElsaRex.Network;
using Launcher.SubApps;
using OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;
using Xunit;
using LauncherSettings = global::Launcher.Properties.Settings;

namespace Program.Tests.Launcher
{
    /// <summary>
    /// The core finds the terminal in its sub-folder, reads its version, and starts it.
    /// The core's constructor builds WPF windows, so the instance is made without running it; the members
    /// tested use no field the constructor sets (DebugLog is static and skips a null log).
    /// </summary>
    [Collection("CurrentDirectory")]
    public class SubAppSearchTests : IDisposable
    {
        private readonly string m_Folder = Directory.CreateTempSubdirectory("sub-app-search-").FullName;
        private readonly string m_OldDirectory = Environment.CurrentDirectory;
        private readonly IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH m_Core =
            (IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH)RuntimeHelpers.GetUninitializedObject(typeof(IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH));

        public void Dispose()
        {
            Environment.CurrentDirectory = m_OldDirectory;
            Directory.Delete(m_Folder, true);
        }

        private object Call(string name, params object[] args)
        {
            return typeof(IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(m_Core, args);
        }

        /// <summary>
        /// Puts a terminal exe (an assembly with a file version) into the given folder under the launcher's folder
        /// and searches the CScalp tile in the order the constructor uses when an exe sits beside the launcher:
        /// current folder, registry keys (none on Linux), uninstall keys, sub-folders. Returns the exe and the
        /// out values: isOldPathFound, path, foundPathType, isReleasePathFound, releasePath, isBetaPathFound, betaPath...
        /// </summary>
        private (string Exe, object[] Found) SearchCScalpWithExeIn(string folder)
        {
            var exe = Path.Combine(Directory.CreateDirectory(Path.Combine(m_Folder, folder)).FullName, LauncherSettings.Default.CScalp_ExeName);
            File.Copy(typeof(SubApp).Assembly.Location, exe);
            Environment.CurrentDirectory = m_Folder;
            // SubApp's view model holds a WPF Thickness, so the tile is made without it: the search reads MainInfo only.
            var app = (SubApp)RuntimeHelpers.GetUninitializedObject(typeof(SubApp));
            typeof(SubApp).GetProperty("MainInfo").SetValue(app, new SubAppInfo { UID = LauncherSettings.Default.CScalp_UID });
            var types = new[] { SearchPathType.CurrentDirectory, SearchPathType.Registry, SearchPathType.Uninstall, SearchPathType.Subdirectory };
            var args = new object[] { app, types, null, null, null, null, null, null, null, null, null };

            Assert.True((bool)Call("TrySearchSubApp", args));
            return (exe, args.Skip(2).ToArray());
        }

        [Fact]
        public void TrySearchSubApp_ExeInReleaseSubfolder_FoundWithVersion()
        {
            var (exe, found) = SearchCScalpWithExeIn(LauncherSettings.Default.CScalp_SubdirName);

            Assert.Equal(new object[] { false, null, SearchPathType.None, true, exe, false, null, false, null }, found);
            Assert.Equal(new Version(1, 0, 0, 0), Call("GetApplicationVersionFromPath", exe));
            Assert.Equal("v1.0.0.0", Call("GetFileTitleFromVersion", exe));
        }

        /// <summary>
        /// An exe beside the launcher is found first and reported as the path the constructor gives the tile
        /// (it reads isOldPathFound), so the tile gets its path and version.
        /// </summary>
        [Fact]
        public void TrySearchSubApp_ExeInCurrentFolder_FoundAsTilePathWithVersion()
        {
            var (exe, found) = SearchCScalpWithExeIn(".");

            Assert.Equal(new object[] { true, Path.Combine(m_Folder, LauncherSettings.Default.CScalp_ExeName), SearchPathType.CurrentDirectory,
                false, null, false, null, false, null }, found);
            Assert.Equal(new Version(1, 0, 0, 0), Call("GetApplicationVersionFromPath", found[1]));
        }

        /// <summary>
        /// The beta button first asks the content server for the minimal beta version: a local beta below it
        /// must be downloaded again (LaunchSubApp sets BetaNeedDownload from this comparison).
        /// </summary>
        [Fact]
        public async Task GetSpecialVersion_Beta_GivesMinimalVersionAboveLocalBeta()
        {
            await using var server = StandInServer.StandIn.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var oldClient = ContentService.ApiClient;
            ContentService.ApiClient = new WebRequestHelper(server.Urls.First() + "/");
            try
            {
                var special = ContentService.GetSpecialVersion(MigrationApp.CScalp, SpecialVersionType.Beta);

                Assert.Equal(new Version(1, 2, 3), special.MinimalVersion);
            }
            finally
            {
                ContentService.ApiClient = oldClient;
            }
        }

        /// <summary>
        /// StartProcess runs the exe from its own folder with the launcher's arguments and calls the exit handler
        /// LaunchSubApp waits on.
        /// </summary>
        [Fact]
        public async Task StartProcess_RunsExeWithArgumentsAndReportsExit()
        {
            var exe = Path.Combine(m_Folder, LauncherSettings.Default.CScalp_ExeName);
            File.WriteAllText(exe, "#!/bin/sh\necho \"$PWD $@\" > args.txt\n");
            File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var exited = new TaskCompletionSource();

            using var process = (Process)Call("StartProcess", exe, "/d590debeb119 /LauncherGuid=abc",
                new EventHandler((s, e) => exited.TrySetResult()));
            await exited.Task.WaitAsync(TimeSpan.FromSeconds(20));

            Assert.Equal($"{m_Folder} /d590debeb119 /LauncherGuid=abc", File.ReadAllText(Path.Combine(m_Folder, "args.txt")).Trim());
        }

        /// <summary>
        /// The link tiles open their URL through HyperlinkHelper; Delegate.BeginInvoke threw on .NET before the
        /// open reached its listeners.
        /// </summary>
        [Fact]
        public async Task StartUriProccess_OpensUrlOffTheCallingThread()
        {
            var opened = new TaskCompletionSource<string>();
            Action<string> listener = u => opened.TrySetResult(u);
            HyperlinkHelper.StartingUriProccess += listener;
            try
            {
                HyperlinkHelper.StartUriProccess(new Uri("http://127.0.0.1:9/diary"));

                Assert.Equal("http://127.0.0.1:9/diary", await opened.Task.WaitAsync(TimeSpan.FromSeconds(20)));
            }
            finally
            {
                HyperlinkHelper.StartingUriProccess -= listener;
            }
        }
    }
}
