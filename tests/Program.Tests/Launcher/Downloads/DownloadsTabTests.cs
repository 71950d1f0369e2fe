using System.Reflection;
using System.Runtime.CompilerServices;
using global::Launcher;
using global::Launcher.Service.Log;
using global::Launcher.Updater;
using Microsoft.AspNetCore.Builder;
using OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;
using StandInServer;
using Xunit;

namespace Program.Tests.Launcher.Downloads
{
    /// <summary>
    /// The versions tab's download (DownloadButton's ProviderManager → ALHIP downloader) against the
    /// stand-in on a free port; the test raises the gateway selection with that port itself.
    /// The downloads root is ALHIP's static copy of the current directory, so this runs in that collection.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class DownloadsTabTests : IAsyncLifetime
    {
        private WebApplication m_App;
        private static ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF s_Downloader;
        private static Func<string, Task> s_SelectGateway;
        private string m_Gateway;
        private readonly string m_Subdir = "downloads-tab-" + Guid.NewGuid().ToString("N");

        public async Task InitializeAsync()
        {
            m_App = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await m_App.StartAsync();
            m_Gateway = m_App.Urls.First();
            if (s_Downloader == null)
            {
                // One downloader for the class, as the program makes one: its loop runs from the first gateway selection on.
                // The core controller as ALHIP reads it (its log helper and update service only), without its WPF constructor.
                var owner = (IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH)RuntimeHelpers.GetUninitializedObject(typeof(IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH));
                var updateService = new UpdateService(new Version(1, 0), new[] { m_Gateway + "/updates/update.xml" }, null, null, a => a(), () => { });
                typeof(IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH).GetField("_errorHelper", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, new ErrorHelperCore(Directory.CreateTempSubdirectory("downloads-tab-log-").FullName));
                typeof(IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH).GetField("_updateService", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, updateService);
                s_Downloader = new ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF(owner);
                // UpdateService raises this (off the UI thread) once a mirror answers.
                s_SelectGateway = gateway => Task.Run(() => ((UpdateService.GatewaySelectedHandler)typeof(UpdateService)
                    .GetField("OnGatewaySelected", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(updateService))(gateway));
            }
            await s_SelectGateway(m_Gateway);
        }

        public async Task DisposeAsync()
        {
            await m_App.DisposeAsync();
            var folder = Path.Combine(s_Downloader.JAPJDEEPBKDKIHOLCFHGKMMMOABLPDCANDCG, m_Subdir);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A DownloadButton's provider as its constructor makes it; a click sends one request. Returns the events seen
        /// until completion or error, and the completed path.
        /// </summary>
        private async Task<(List<string> Events, string Path)> DownloadAsync(string url, string savePath, List<string> events = null)
        {
            events ??= new List<string>();
            var done = new TaskCompletionSource<string>();
            var provider = new ProviderManager(this);
            provider.InQueue += () => { lock (events) events.Add("InQueue"); };
            provider.Started += () => { lock (events) events.Add("Started"); };
            provider.ProgressChanged += (received, progress) => { lock (events) events.Add("Progress"); };
            provider.Completed += path => { lock (events) events.Add("Completed"); done.TrySetResult(path); };
            provider.Error += () => { lock (events) events.Add("Error"); done.TrySetResult(null); };
            ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF.KFCPODLOFPAOEKKCOAABJAJBHCCHOIDPMCKF(provider);
            provider.OnRequestReceived(new DownloadRequestModel(url, savePath, false, true, NotifyTrayType.Never));
            var completed = await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
            lock (events) return (events.ToList(), completed);
        }

        [Fact]
        public async Task Download_ArrivesInDownloadsSubdir_ReportsQueueStartProgressCompleted()
        {
            var (events, path) = await DownloadAsync("/downloads/CScalp/CScalpSetup.exe", m_Subdir + "\\CScalpSetup.exe");

            Assert.Equal(Path.Combine(s_Downloader.JAPJDEEPBKDKIHOLCFHGKMMMOABLPDCANDCG, m_Subdir, "CScalpSetup.exe"), path);
            Assert.Equal(DownloadRoutes.Files["CScalp/CScalpSetup.exe"], File.ReadAllBytes(path));
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(path), "*.download"));
            Assert.Equal(new[] { "InQueue", "Started", "Progress", "Completed" }, events.Distinct());
        }

        [Fact]
        public async Task Download_SameNameTwice_SecondGetsNumberedName()
        {
            var first = await DownloadAsync("/downloads/CScalp/readme.txt", m_Subdir + "\\readme.txt");
            var second = await DownloadAsync("/downloads/CScalp/readme.txt", m_Subdir + "\\readme.txt");

            Assert.Equal(Path.Combine(Path.GetDirectoryName(first.Path), "readme (1).txt"), second.Path);
            Assert.Equal(DownloadRoutes.Files["CScalp/readme.txt"], File.ReadAllBytes(first.Path));
            Assert.Equal(DownloadRoutes.Files["CScalp/readme.txt"], File.ReadAllBytes(second.Path));
        }

        /// <summary>
        /// A second gateway selection (another update check) must not start a second loop: downloads stay one at a time.
        /// </summary>
        [Fact]
        public async Task Download_GatewaySelectedAgain_DownloadsStillOneAtATime()
        {
            await s_SelectGateway(m_Gateway);
            var events = new List<string>();

            await Task.WhenAll(DownloadAsync("/downloads/CScalp/CScalpSetup.exe", m_Subdir + "\\a.exe", events),
                DownloadAsync("/downloads/CScalp/CScalpSetup.exe", m_Subdir + "\\b.exe", events));

            Assert.Equal(new[] { "Started", "Completed", "Started", "Completed" }, events.Where(e => e == "Started" || e == "Completed"));
        }

        [Fact]
        public async Task Download_MissingFile_ReportsError()
        {
            var (events, path) = await DownloadAsync("/downloads/CScalp/missing.exe", m_Subdir + "\\missing.exe");

            Assert.Null(path);
            Assert.Equal(new[] { "InQueue", "Started", "Error" }, events);
            Assert.False(File.Exists(Path.Combine(s_Downloader.JAPJDEEPBKDKIHOLCFHGKMMMOABLPDCANDCG, m_Subdir, "missing.exe")));
        }

        /// <summary>
        /// A folder holding the target name makes the move fail for good: the download reports an error and the queue goes on.
        /// </summary>
        [Fact]
        public async Task Download_TargetNameTakenByFolder_ReportsErrorAndQueueGoesOn()
        {
            Directory.CreateDirectory(Path.Combine(s_Downloader.JAPJDEEPBKDKIHOLCFHGKMMMOABLPDCANDCG, m_Subdir, "CScalpSetup.exe"));

            var (events, path) = await DownloadAsync("/downloads/CScalp/CScalpSetup.exe", m_Subdir + "\\CScalpSetup.exe");

            Assert.Null(path);
            Assert.Equal("Error", events.Last());
            Assert.NotNull((await DownloadAsync("/downloads/CScalp/readme.txt", m_Subdir + "\\readme.txt")).Path);
        }
    }
}
