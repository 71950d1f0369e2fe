// Stand-in for the update mirrors (self-update of EvtaTia's UpdateService and the launcher): serves the
// update-info XML, the installer it points to, the gateway's JSON list of update-info urls (the JSON string
// array the launcher's WebRequestHelper.DownloadUrlList reads) and the migration info XML (with is_net_migration).
// Tests set the served version and installer through UpdateRoutes' static fields.
namespace StandInServer
{
    public static class UpdateRoutes
    {
        public static string Version = "1.0.0.0";
        public static bool Mandatory;
        public static string MandatoryVersion = "0.0.0.0";
        public static string InstallerName = "installer.sh";
        public static byte[] Installer = System.Text.Encoding.ASCII.GetBytes("#!/bin/sh\necho installed > \"$0.done\"\n");
    }

    public static partial class StandIn
    {
        static partial void MapUpdates(WebApplication app)
        {
            static string Base(HttpRequest r) => $"{r.Scheme}://{r.Host}/updates";
            static IResult Item(HttpRequest r, bool is_net_migration) => Results.Text(
                $"<item><version>{UpdateRoutes.Version}</version><mandatory>{UpdateRoutes.Mandatory}</mandatory>"
                + $"<url>{Base(r)}/{UpdateRoutes.InstallerName}</url><mandatory_version>{UpdateRoutes.MandatoryVersion}</mandatory_version>"
                + (is_net_migration ? "<is_net_migration>true</is_net_migration>" : "")
                + $"<mirrors><mirror>{Base(r)}/mirror/{UpdateRoutes.InstallerName}</mirror></mirrors></item>", "application/xml");
            app.MapGet("/updates/update.xml", (HttpRequest r) => Item(r, false));
            // Migration info XML of the launcher's sub-apps (settings CScalpMigration_InfoUrl, BeldaRexMigration_InfoUrl).
            app.MapGet("/updates/{app}/release_migration/info.xml", (HttpRequest r) => Item(r, true));
            app.MapGet("/updates/gateway", (HttpRequest r) => Results.Json(new[] { $"{Base(r)}/update.xml" }));
            app.MapGet("/updates/{*name}", (string name) =>
                name == UpdateRoutes.InstallerName || name == "mirror/" + UpdateRoutes.InstallerName ? Results.Bytes(UpdateRoutes.Installer, "application/octet-stream")
                    : Results.NotFound());
        }
    }
}
