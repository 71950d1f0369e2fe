using System.Net;
using System.Net.Sockets;
using System.Text;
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
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int dead_port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            UpdateRoutes.Version = "3.0.0.0";
            using var service = NewService($"http://127.0.0.1:{dead_port}/updates/update.xml", m_XmlUrl);
            var info = await CheckAsync(service);
            Assert.Equal(new Version(3, 0, 0, 0), info.NewVersion);
        }
        #endregion

        #region Update on exit
        [Fact]
        public async Task StartUpdateAsync_OnExit_DownloadsAndStartsInstaller()
        {
            string name = $"{Guid.NewGuid():N}.sh";
            string installer = Path.Combine(Path.GetTempPath(), name);
            string marker = installer + ".started";
            UpdateRoutes.Version = "2.0.0.0";
            UpdateRoutes.InstallerName = name;
            UpdateRoutes.Installer = Encoding.ASCII.GetBytes($"#!/bin/sh\ntouch '{marker}'\n");
            using var service = NewService(m_XmlUrl);
            await CheckAsync(service);

            await service.StartUpdateAsync(CancellationToken.None);

            for (int i = 0; i < 100 && !File.Exists(marker); i++)
            {
                await Task.Delay(100);
            }
            Assert.True(File.Exists(installer));
            Assert.True(File.Exists(marker));
            File.Delete(installer);
            File.Delete(marker);
        }
        #endregion
    }
}
