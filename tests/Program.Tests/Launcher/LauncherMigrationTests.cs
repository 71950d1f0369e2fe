using Launcher.Updater;
using Microsoft.AspNetCore.Builder;
using StandInServer;
using Xunit;

namespace Program.Tests.Launcher
{
    /// <summary>
    /// The migration's check of the migration info XML (CoreMigrationUpdater's AutoUpdaterAdapter) against the
    /// stand-in update mirror.
    /// </summary>
    [Collection("UpdateRoutes")]
    public class LauncherMigrationTests : IAsyncLifetime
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

        [Fact]
        public void AdapterCheck_MigrationXml_IsTakenByMigrationAdapter()
        {
            UpdateRoutes.Version = "2.0.0.0";
            // As StartMigration makes it: the terminal's version, is_net_migration, the owner the migration was made for.
            using var adapter = new AutoUpdaterAdapter(new Version(1, 2, 30), true, UpdateOwner.CScalp);
            UpdateInfo received = null;
            adapter.UpdateCheckDone += info => received = info;
            // AutoUpdater runs synchronously here, so the check is over when CheckUpdate returns.
            adapter.CheckUpdate(m_Base + "/updates/csc/release_migration/info.xml", UpdateOwner.CScalp);
            Assert.True(received.IsUpdateAvailable);
            Assert.Equal(new Version(2, 0, 0, 0), received.NewVersion);
        }
    }
}
