using System.Net;
using System.Net.Sockets;
using EvtaTia;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Program.Tests.EvtaTia
{
    public class TraidersDiariesClientTests : IAsyncLifetime
    {
        private WebApplication _app;
        private string _url;

        public async Task InitializeAsync()
        {
            // Port 0 lets the OS choose a free port; after StartAsync, Urls holds the address
            // actually bound.
            _app = StandInServer.StandIn.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await _app.StartAsync();
            _url = _app.Urls.First();
        }

        public async Task DisposeAsync() => await _app.DisposeAsync();

        [Fact]
        public void Account_IsPreparedThenGetsLoginUrl()
        {
            var client = new TraidersDiariesClient(_url);

            // An unknown account neither exists nor has a login URL until PrepareRegistration is
            // called.
            Assert.False(client.CheckAccountExists("new@example.com"));
            Assert.False(client.TryGetLoginUrl("new@example.com", out _));
            Assert.True(client.PrepareRegistration("new@example.com"));
            Assert.True(client.CheckAccountExists("new@example.com"));
            Assert.True(client.TryGetLoginUrl("new@example.com", out var url));
            // The login URL the server hands out starts with the server's own address.
            Assert.StartsWith(_url, url);
        }

        [Fact]
        public void LogResponceEnabled_ResponsesReachLog()
        {
            var log = new List<string>();
            var client = new TraidersDiariesClient(_url) { LogResponceEnabled = true, Log = (_, m) => log.Add(m) };

            client.CheckAccountExists("a@example.com");

            // For an unknown account, the logged response carries the server's JSON with result
            // false.
            Assert.Contains(log, m => m.StartsWith("Responce:") && m.Contains("\"result\":false"));
        }

        [Fact]
        public void ServerDown_GivesFalseAndLogsException()
        {
            // Binding to port 0, reading the port and stopping again leaves a port with nothing
            // listening, so connections to it are refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var log = new List<string>();
            var client = new TraidersDiariesClient($"http://127.0.0.1:{port}") { LogExEnabled = true, Log = (_, m) => log.Add(m) };

            // The failed call sets the out URL to null, and the exception goes to Log because
            // LogExEnabled is set.
            Assert.False(client.TryGetLoginUrl("a@example.com", out var url));
            Assert.Null(url);
            Assert.Contains(log, m => m.StartsWith("Exception:"));
        }
    }
}
