using Launcher.Updater;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using StandInServer;
using Xunit;

namespace Program.Tests.Launcher
{
    /// <summary>
    /// UpdateRoutes keeps its served version in static fields, so every test class that sets them runs in this
    /// collection, one at a time.
    /// </summary>
    [CollectionDefinition("UpdateRoutes", DisableParallelization = true)]
    public class UpdateRoutesCollection
    {
    }

    /// <summary>
    /// The launcher's self-update (UpdateService in Updater/ElsaRex.cs) and the migration's check of the migration
    /// info XML (CoreMigrationUpdater's AutoUpdaterAdapter) against the stand-in update mirror.
    /// </summary>
    [Collection("UpdateRoutes")]
    public class LauncherUpdateServiceTests : IAsyncLifetime
    {
        private WebApplication m_App;
        private string m_Base;

        public async Task InitializeAsync()
        {
            m_App = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await m_App.StartAsync();
            m_Base = m_App.Urls.First();
        }

        public async Task DisposeAsync() { await m_App.DisposeAsync(); }

        /// <summary>
        /// Main-thread work runs inline (as the flow controller does on the UI thread); exiting reports the exit.
        /// </summary>
        private static UpdateService NewService(params string[] urls)
        {
            UpdateService service = null;
            service = new UpdateService(new Version(1, 0, 0, 0), urls, null, null, action => action(), () => service.OnApplicationExit());
            return service;
        }

        private static async Task<UpdateInfo> CheckAsync(UpdateService service)
        {
            var received = new TaskCompletionSource<UpdateInfo>();
            service.UpdateInfoReceived += info => received.TrySetResult(info);
            service.CheckUpdate();
            return await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        #region Check
        [Fact]
        public async Task CheckUpdate_NewerVersionFromGatewayList_ReportsUpdateAndSelectsGateway()
        {
            UpdateRoutes.Version = "2.0.0.0";
            // At start the controller reads the gateway's mirror list as WebRequestHelper.DownloadUrlList does.
            string[] mirrors = JsonConvert.DeserializeObject<string[]>(await new HttpClient().GetStringAsync(m_Base + "/updates/gateway"));
            using var service = NewService(mirrors);
            string gateway = null;
            service.OnGatewaySelected += gw => gateway = gw;

            var info = await CheckAsync(service);

            Assert.True(info.IsUpdateAvailable);
            Assert.Equal(new Version(2, 0, 0, 0), info.NewVersion);
            Assert.Same(info, service.LastReceivedUpdateInfo);
            // The gateway keeps scheme and host only.
            Assert.Equal("http://127.0.0.1", gateway);
        }

        [Fact]
        public async Task CheckUpdate_SameVersion_NoUpdate()
        {
            UpdateRoutes.Version = "1.0.0.0";
            using var service = NewService(m_Base + "/updates/update.xml");
            var info = await CheckAsync(service);
            Assert.False(info.IsUpdateAvailable);
        }

        [Fact]
        public async Task CheckUpdate_DeadMirrorFirst_SkipsIt()
        {
            UpdateRoutes.Version = "3.0.0.0";
            using var service = NewService(UpdateMirrorSteps.DeadUrl(), m_Base + "/updates/update.xml");
            var info = await CheckAsync(service);
            Assert.Equal(new Version(3, 0, 0, 0), info.NewVersion);
        }

        [Fact]
        public void AdapterCheck_MigrationXml_IsAnsweredWithoutInfoByLauncherAdapter()
        {
            UpdateRoutes.Version = "2.0.0.0";
            using var adapter = new AutoUpdaterAdapter(new Version(1, 0, 0, 0));
            UpdateInfo received = null;
            adapter.UpdateCheckDone += info => received = info;
            // AutoUpdater runs synchronously here, so the check is over when CheckUpdate returns.
            adapter.CheckUpdate(m_Base + "/updates/csc/release_migration/info.xml");
            Assert.False(received.IsUpdateInfoAvailable);
        }

        [Fact]
        public void AdapterCheck_MigrationXml_IsTakenByMigrationAdapter()
        {
            UpdateRoutes.Version = "2.0.0.0";
            // As StartMigration makes it: the terminal's version, is_net_migration, the owner the migration was made for.
            using var adapter = new AutoUpdaterAdapter(new Version(1, 2, 30), true, UpdateOwner.CScalp);
            UpdateInfo received = null;
            adapter.UpdateCheckDone += info => received = info;
            adapter.CheckUpdate(m_Base + "/updates/csc/release_migration/info.xml", UpdateOwner.CScalp);
            Assert.True(received.IsUpdateAvailable);
            Assert.Equal(new Version(2, 0, 0, 0), received.NewVersion);
        }
        #endregion

        #region Update on exit
        [Fact]
        public async Task StartUpdate_OnExit_DownloadsAndStartsInstaller()
        {
            var installer = UpdateMirrorSteps.ServeMarkerInstaller();
            UpdateRoutes.Version = "2.0.0.0";
            using var service = NewService(m_Base + "/updates/update.xml");
            await CheckAsync(service);

            service.StartUpdate();

            await UpdateMirrorSteps.AssertInstallerRanAsync(installer);
        }
        #endregion
    }
}
