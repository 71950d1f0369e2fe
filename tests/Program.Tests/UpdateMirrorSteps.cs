using System.Net;
using System.Net.Sockets;
using System.Text;
using StandInServer;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Steps the self-update tests of EvtaTia and of the launcher share against the stand-in update mirror.
    /// </summary>
    internal static class UpdateMirrorSteps
    {
        /// <summary>
        /// An update-info URL on a loopback port that nothing listens on.
        /// </summary>
        internal static string DeadUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int dead_port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{dead_port}/updates/update.xml";
        }

        /// <summary>
        /// Has the mirror serve an installer (a shell script that leaves a marker file when it runs); returns where
        /// the updater saves it (the temp folder) and the marker's path.
        /// </summary>
        internal static (string Installer, string Marker) ServeMarkerInstaller()
        {
            string name = $"{Guid.NewGuid():N}.sh";
            string installer = Path.Combine(Path.GetTempPath(), name);
            string marker = installer + ".started";
            UpdateRoutes.InstallerName = name;
            UpdateRoutes.Installer = Encoding.ASCII.GetBytes($"#!/bin/sh\ntouch '{marker}'\n");
            return (installer, marker);
        }

        /// <summary>
        /// Waits up to 10 s for the installer to run, checks that it was downloaded and started, and removes both files.
        /// </summary>
        internal static async Task AssertInstallerRanAsync((string Installer, string Marker) served)
        {
            for (int i = 0; i < 100 && !File.Exists(served.Marker); i++)
            {
                await Task.Delay(100);
            }
            Assert.True(File.Exists(served.Installer));
            Assert.True(File.Exists(served.Marker));
            File.Delete(served.Installer);
            File.Delete(served.Marker);
        }
    }
}
