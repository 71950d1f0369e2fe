using EvtaTia.Updater;
using Microsoft.AspNetCore.Builder;
using StandInServer;
using Xunit;

namespace Program.Tests.EvtaTia
{
    /// <summary>
    /// EvtaTia self-update through UpdateService against the stand-in update mirror.
    /// </summary>
    [Collection("UpdateRoutes")]
    public class UpdateServiceTests : IAsyncLifetime
    {
        #region Test flow controller
        /// <summary>
        /// Runs main-thread work inline; exiting the application raises ApplicationExit.
        /// </summary>
        private sealed class FlowController : IApplicationFlowController
        {
            public event Action ApplicationExit;
            public void ExecuteInMainThread(Action action) { action(); }
            public Task ExitApplicationAsync(CancellationToken cancellationToken)
            {
                ApplicationExit?.Invoke();
                return Task.CompletedTask;
            }
        }
        #endregion

        private WebApplication m_App;
        private string m_XmlUrl;

        public async Task InitializeAsync()
        {
            m_App = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await m_App.StartAsync();
            m_XmlUrl = m_App.Urls.First() + "/updates/update.xml";
        }

        public async Task DisposeAsync() { await m_App.DisposeAsync(); }

        private static async Task<UpdateInfo> CheckAsync(UpdateService service)
        {
            var received = new TaskCompletionSource<UpdateInfo>();
            service.UpdateInfoReceived += info => received.TrySetResult(info);
            service.CheckUpdate();
            return await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        private UpdateService NewService(params string[] urls)
        {
            return new UpdateService(new Version(1, 0, 0, 0), urls, null, null, new FlowController(), 5000);
        }

        #region Check
        [Fact]
        public async Task CheckUpdate_NewerVersionOnServer_ReportsUpdate()
        {
            UpdateRoutes.Version = "2.0.0.0";
            using var service = NewService(m_XmlUrl);
            var info = await CheckAsync(service);
            Assert.True(info.IsUpdateAvailable);
            Assert.Equal(new Version(2, 0, 0, 0), info.NewVersion);
            Assert.Same(info, service.LastReceivedUpdateInfo);
        }

        [Fact]
        public async Task CheckUpdate_SameVersion_NoUpdate()
        {
            UpdateRoutes.Version = "1.0.0.0";
            using var service = NewService(m_XmlUrl);
            var info = await CheckAsync(service);
            Assert.True(info.IsInfoAvailable);
            Assert.False(info.IsUpdateAvailable);
        }

        [Fact]
        public async Task CheckUpdate_DeadUrlFirst_UsesAnsweringUrl()
        {
            UpdateRoutes.Version = "3.0.0.0";
            using var service = NewService(UpdateMirrorSteps.DeadUrl(), m_XmlUrl);
            var info = await CheckAsync(service);
            Assert.Equal(new Version(3, 0, 0, 0), info.NewVersion);
        }
        #endregion

        #region Update on exit
        [Fact]
        public async Task StartUpdateAsync_OnExit_DownloadsAndStartsInstaller()
        {
            var installer = UpdateMirrorSteps.ServeMarkerInstaller();
            UpdateRoutes.Version = "2.0.0.0";
            using var service = NewService(m_XmlUrl);
            await CheckAsync(service);

            await service.StartUpdateAsync(CancellationToken.None);

            await UpdateMirrorSteps.AssertInstallerRanAsync(installer);
        }
        #endregion
    }
}
