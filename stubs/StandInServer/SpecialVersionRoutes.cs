// Stand-in for the launcher's alpha/beta (special version) hosts: the update mirror's info XMLs
// (<item><version/><url/></item>) and the zips they point to, and the content server's
// GET api/terminalspecialversions (minimal special version as JSON). The zips are built in memory and hold
// a terminal exe named as the launcher's CScalp_ExeName default ("CScalp.exe", copied from its settings): the
// stand-in terminal (stubs/StandInTerminal), whose file version is Version.
// Extra kinds for tests: "noexe" (zip without the exe), "nolength" (no Content-Length header),
// "stalled" (sends half the zip, then waits until the client goes away), "broken" (sends half the zip, then
// drops the connection), "missing" (no zip: 404).
using System.IO.Compression;

namespace StandInServer
{
    public static class SpecialVersionRoutes
    {
        public static string Version = "1.2.3.4";
        public static string ExeName = "CScalp.exe";

        public static byte[] Zip(bool withExe)
        {
            var memory = new MemoryStream();
            using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
            {
                if (withExe)
                {
                    using var exe = zip.CreateEntry(ExeName).Open();
                    using var terminal = typeof(SpecialVersionRoutes).Assembly.GetManifestResourceStream("StandInTerminal.dll");
                    terminal.CopyTo(exe);
                }
                using var readme = new StreamWriter(zip.CreateEntry("data/readme.txt").Open());
                readme.Write("special version " + Version);
            }
            return memory.ToArray();
        }
    }

    public static partial class StandIn
    {
        static partial void MapSpecialVersions(WebApplication app)
        {
            app.MapGet("/specialversions/{kind}.xml", (HttpRequest r, string kind) => Results.Text(
                $"<item><version>{SpecialVersionRoutes.Version}</version><url>{r.Scheme}://{r.Host}/specialversions/{kind}.zip</url></item>", "application/xml"));
            app.MapGet("/specialversions/{kind}.zip", async (HttpContext c, string kind) =>
            {
                if (kind == "missing")
                {
                    c.Response.StatusCode = StatusCodes.Status404NotFound;
                    return;
                }
                var zip = SpecialVersionRoutes.Zip(kind != "noexe");
                c.Response.ContentType = "application/zip";
                if (kind != "nolength")
                {
                    c.Response.ContentLength = zip.Length;
                }
                var sent = kind == "stalled" || kind == "broken" ? zip.Length / 2 : zip.Length;
                await c.Response.Body.WriteAsync(zip.AsMemory(0, sent));
                await c.Response.Body.FlushAsync();
                if (kind == "broken")
                {
                    c.Abort();
                }
                else if (sent < zip.Length)
                {
                    await Task.Delay(Timeout.Infinite, c.RequestAborted).ContinueWith(_ => { });
                }
            });
            // ContentService.GetSpecialVersion: app=<MigrationApp int>&version_type=<0 Alpha|1 Beta>; only CScalp (0) has special versions.
            app.MapGet("/api/terminalspecialversions", (HttpRequest r) => r.Query["app"] == "0" && (r.Query["version_type"] == "0" || r.Query["version_type"] == "1")
                ? Results.Json(new { MinimalVersion = new Version(SpecialVersionRoutes.Version).ToString(3) }) : Results.NotFound());
        }
    }
}
