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
            /// <summary>
            /// The exit event is raised synchronously and an already completed task is returned.
            /// </summary>
            public Task ExitApplicationAsync(CancellationToken cancellationToken)
            {
                ApplicationExit?.Invoke();
                return Task.CompletedTask;
            }
        }
        #endregion

        #region Test FTP host
        /// <summary>
        /// Serves one file over FTP (passive mode) to the given login and password; refuses other logins.
        /// </summary>
        private sealed class FtpHost : IDisposable
        {
            /// <summary>
            /// Port 0 gives a free loopback port, and Url reads it back.
            /// </summary>
            private readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly byte[] m_File;
            private readonly string m_Login, m_Password;

            public FtpHost(string file, string login, string password)
            {
                (m_File, m_Login, m_Password) = (Encoding.UTF8.GetBytes(file), login, password);
                m_Listener.Start();
                // The accept loop goes on until Dispose stops the listener; the pending accept
                // then throws, which ends the loop.
                _ = Task.Run(async () =>
                {
                    while (true)
                    {
                        var client = await m_Listener.AcceptTcpClientAsync();
                        // Each connection runs on its own task so the loop can accept the next
                        // one.
                        _ = Task.Run(() => Serve(client));
                    }
                });
            }

            /// <summary>
            /// The path is for show: SIZE and RETR ignore their argument and always serve the one
            /// file.
            /// </summary>
            public string Url => $"ftp://127.0.0.1:{((IPEndPoint)m_Listener.LocalEndpoint).Port}/update.xml";

            private async Task Serve(TcpClient client)
            {
                using (client)
                using (var reader = new StreamReader(client.GetStream()))
                using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                {
                    // PASV sets this listener and the next RETR uses it.
                    TcpListener data = null;
                    // Remembered from USER so that PASS can check the login and password as a
                    // pair.
                    string user = null;
                    await writer.WriteLineAsync("220 ready");
                    for (string line; (line = await reader.ReadLineAsync()) != null;)
                    {
                        // The argument is everything after the first space, so "USER updater"
                        // gives "updater"; a line without a space gives "".
                        string arg = line.Contains(' ') ? line[(line.IndexOf(' ') + 1)..] : "";
                        switch (line.Split(' ')[0].ToUpperInvariant())
                        {
                            case "USER": user = arg; await writer.WriteLineAsync("331 password"); break;
                            // 230 is sent only when both the login and the password match;
                            // anything else gets 530.
                            case "PASS": await writer.WriteLineAsync(user == m_Login && arg == m_Password ? "230 in" : "530 refused"); break;
                            case "PWD": await writer.WriteLineAsync("257 \"/\""); break;
                            // The size is the byte count of the UTF-8 text.
                            case "SIZE": await writer.WriteLineAsync($"213 {m_File.Length}"); break;
                            case "PASV":
                                data = new TcpListener(IPAddress.Loopback, 0);
                                data.Start();
                                int port = ((IPEndPoint)data.LocalEndpoint).Port;
                                // The port goes out as its high and low bytes: for port 50001 that
                                // is 195 and 81, since 195 × 256 + 81 = 50001.
                                await writer.WriteLineAsync($"227 passive (127,0,0,1,{port / 256},{port % 256})");
                                break;
                            case "RETR":
                                await writer.WriteLineAsync("150 sending");
                                // The client connects to the passive port and receives the bytes;
                                // disposing the connection closes it, which marks the end of the
                                // file.
                                using (var data_client = await data.AcceptTcpClientAsync())
                                {
                                    await data_client.GetStream().WriteAsync(m_File);
                                }
                                // The data listener is stopped after one transfer, so each RETR
                                // needs a new PASV.
                                data.Stop();
                                await writer.WriteLineAsync("226 sent");
                                break;
                            // QUIT ends the session and closes the control connection.
                            case "QUIT": await writer.WriteLineAsync("221 bye"); return;
                            // Any other command, such as TYPE, is acknowledged with 200.
                            default: await writer.WriteLineAsync("200 ok"); break;
                        }
                    }
                }
            }

            public void Dispose() { m_Listener.Stop(); }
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
            // TrySetResult ignores any later raising of the event, so only the first result
            // counts.
            var received = new TaskCompletionSource<UpdateInfo>();
            service.UpdateInfoReceived += info => received.TrySetResult(info);
            service.CheckUpdate();
            // If no info arrives within 10 s, WaitAsync throws a TimeoutException and the test
            // fails.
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
            // LastReceivedUpdateInfo is the same object that was handed to the event.
            Assert.Same(info, service.LastReceivedUpdateInfo);
        }

        [Fact]
        public async Task CheckUpdate_SameVersion_NoUpdate()
        {
            UpdateRoutes.Version = "1.0.0.0";
            using var service = NewService(m_XmlUrl);
            var info = await CheckAsync(service);
            // Info is available, but with equal versions no update is reported.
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

        [Fact]
        public async Task CheckUpdate_FtpUrl_ReadsItWithLoginAndPassword()
        {
            UpdateRoutes.Version = "4.0.0.0";
            // The FTP host serves the same XML text the HTTP mirror gives, and the service is
            // handed the credentials the host expects.
            using var ftp = new FtpHost(await new HttpClient().GetStringAsync(m_XmlUrl), "updater", "secret");
            using var service = new UpdateService(new Version(1, 0, 0, 0), new[] { ftp.Url }, "updater", "secret",
                new FlowController(), 5000);
            var info = await CheckAsync(service);
            Assert.Equal(new Version(4, 0, 0, 0), info.NewVersion);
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
