// Stand-in for the downloadable files the launcher's versions tab fetches through the update gateway
// (ALHIP downloader: gateway + request url, the gateway being the chosen mirror's scheme and host only).
// Serves GET /downloads/{name}: a few small files generated in memory; any other name answers 404.
namespace StandInServer
{
    public static class DownloadRoutes
    {
        /// <summary>
        /// Served files by name under /downloads/; the installer is large enough to arrive in several reads.
        /// </summary>
        public static readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>
        {
            ["CScalp/CScalpSetup.exe"] = Enumerable.Range(0, 256 * 1024).Select(i => (byte)(i * 7)).ToArray(),
            ["CScalp/readme.txt"] = System.Text.Encoding.UTF8.GetBytes("CScalp stand-in download\n"),
        };
    }

    public static partial class StandIn
    {
        static partial void MapDownloads(WebApplication app)
        {
            app.MapGet("/downloads/{*name}", (string name) => DownloadRoutes.Files.TryGetValue(name, out var data)
                ? Results.Bytes(data, "application/octet-stream") : Results.NotFound());
        }
    }
}
