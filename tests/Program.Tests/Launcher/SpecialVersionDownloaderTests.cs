using System.Runtime.CompilerServices;
using Launcher.AlphaBetaController;
using OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;
using Microsoft.AspNetCore.Builder;
using StandInServer;
using Xunit;

namespace Program.Tests.Launcher
{
    /// <summary>
    /// Tests that change Environment.CurrentDirectory (the launcher's install folder) run one at a time.
    /// </summary>
    [CollectionDefinition("CurrentDirectory", DisableParallelization = true)]
    public class CurrentDirectoryCollection
    {
    }

    /// <summary>
    /// SpecialVersionDownloader installs the beta from the stand-in's info XML and zip
    /// into the beta sub-folder of a temporary launcher folder.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class SpecialVersionDownloaderTests : IAsyncLifetime
    {
        private WebApplication m_App;
        private string m_Folder;
        private string m_OldDirectory;

        public async Task InitializeAsync()
        {
            m_App = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await m_App.StartAsync();
            m_Folder = Directory.CreateTempSubdirectory("special-version-").FullName;
            File.WriteAllText(Path.Combine(m_Folder, "globcfg.net"), "global config");
            m_OldDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = m_Folder;
        }

        public async Task DisposeAsync()
        {
            Environment.CurrentDirectory = m_OldDirectory;
            Directory.Delete(m_Folder, true);
            await m_App.DisposeAsync();
        }

        /// <summary>
        /// Builds the downloader as the launcher does (resource URLs, Downloads folder, globcfg.net), with the
        /// beta info URL setting pointed at the stand-in's info XML of the given kind.
        /// </summary>
        private SpecialVersionDownloader NewDownloader(string kind)
        {
            global::Launcher.Properties.Settings.Default["CScalpBeta_InfoUrls"] = $"{m_App.Urls.First()}/specialversions/{kind}.xml";
            return new SpecialVersionDownloader(Path.Combine(m_Folder, "Downloads"), global::Launcher.Properties.Resources.lcl_txt_SpecialCS_Beta_Url,
                global::Launcher.Properties.Resources.lcl_txt_SpecialCS_Alpha_Url, Path.Combine(m_Folder, "globcfg.net"));
        }

        private static async Task<(bool Success, string Path)?> DownloadBetaAsync(SpecialVersionDownloader downloader, CancellationToken token = default)
        {
            (bool, string)? completed = null;
            downloader.OnDownloadComplete += (success, path) => completed = (success, path);
            await downloader.StartDownload(DownloadAppType.BetaCS, token).WaitAsync(TimeSpan.FromSeconds(20));
            return completed;
        }

        [Theory]
        [InlineData("beta")]
        [InlineData("nolength")]
        public async Task StartDownload_Beta_InstallsIntoBetaFolderAndReportsExe(string kind)
        {
            var completed = await DownloadBetaAsync(NewDownloader(kind));

            var beta = Path.Combine(m_Folder, "CScalpBeta");
            Assert.Equal((true, Path.Combine(beta, SpecialVersionRoutes.ExeName)), completed);
            Assert.True(File.Exists(Path.Combine(beta, "data", "readme.txt")));
            Assert.True(File.Exists(Path.Combine(beta, "globcfg.net")));
            // The tile reads the installed terminal's version as the launcher does; it is the announced one.
            var core = (IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH)RuntimeHelpers.GetUninitializedObject(typeof(IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH));
            Assert.Equal(new Version(SpecialVersionRoutes.Version), core.GetApplicationVersionFromPath(completed.Value.Path));
            // The saved zip is closed again once installed.
            using (File.Open(Path.Combine(m_Folder, "Downloads", "CScalp_1.2.3_beta.zip"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        [Theory]
        [InlineData("noexe")]
        [InlineData("missing")]
        public async Task StartDownload_ZipWithoutExeOrMissing_ReportsFailure(string kind)
        {
            var completed = await DownloadBetaAsync(NewDownloader(kind));

            Assert.Equal((false, string.Empty), completed);
        }

        /// <summary>
        /// A zip that breaks off while downloading, or cannot be saved over the one an earlier download left,
        /// is reported as a failure, and that earlier zip is not installed in its place.
        /// </summary>
        [Theory]
        [InlineData("broken", false)]
        [InlineData("beta", true)]
        public async Task StartDownload_ZipNotSaved_ReportsFailureWithoutInstallingOldZip(string kind, bool oldZipInUse)
        {
            await DownloadBetaAsync(NewDownloader("beta"));
            var beta = Path.Combine(m_Folder, "CScalpBeta");
            Directory.Delete(beta, true);

            using (oldZipInUse ? File.Open(Path.Combine(m_Folder, "Downloads", "CScalp_1.2.3_beta.zip"), FileMode.Open, FileAccess.Read, FileShare.Read) : null)
            {
                var completed = await DownloadBetaAsync(NewDownloader(kind));

                Assert.Equal((false, string.Empty), completed);
            }
            Assert.False(Directory.Exists(beta));
        }

        [Fact]
        public async Task StartDownload_CancelledWhileDownloading_StopsWithoutInstalling()
        {
            var downloader = NewDownloader("stalled");
            var cancel = new CancellationTokenSource();
            downloader.OnDownloadProgress += info => cancel.Cancel();

            var completed = await DownloadBetaAsync(downloader, cancel.Token);

            Assert.Null(completed);
            Assert.False(Directory.Exists(Path.Combine(m_Folder, "CScalpBeta")));
        }
    }
}
