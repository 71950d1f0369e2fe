// Stand-in for the launcher's content server and its gateway (ContentService): the gateway's JSON list of
// content base URLs, per kind HEAD api/<kind>?culture=<code> (200 when the culture has items, 204 when not) and
// GET api/<kind>/<code> (that culture's items), api/cultures, api/terminalmigration, and the SignalR hub
// hubs/signals. Data comes from content.json beside it; POST api/<kind> adds an item and pushes it to the hub's
// clients under the method name the launcher listens for.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;

namespace StandInServer
{
    public class SignalsHub : Hub
    {
    }

    public static partial class StandIn
    {
        #region Content

        // Content kind (route under api/) -> hub method that announces a new or changed item of that kind.
        static readonly Dictionary<string, string> s_ContentPushes = new Dictionary<string, string>
        {
            ["v2/banners"] = "UpdatedBanner", ["youtubebroadcast"] = "BroadcastStarted", ["CommunityBlock"] = "UpdatedCommunityBlockContent",
            ["signals"] = "UpdatedSignalContent", ["courses"] = "UpdatedCourseContent", ["footerbuttons"] = "UpdatedFooterContent",
            ["exchanges"] = "UpdatedExchangeContent", ["referralprograms"] = "UpdatedReferralProgram", ["books"] = "UpdatedBook",
            ["realtimesignals"] = "AddedNewSignal",
        };

        static partial void MapContent(WebApplication app)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "content.json"))).AsObject();
            var hub = app.Services.GetRequiredService<IHubContext<SignalsHub>>();
            JsonNode[] Items(string kind, string code)
            {
                lock (data)
                {
                    return data[kind].AsArray().Where(i => (string)i["culture"] == code).Select(i => i.DeepClone()).ToArray();
                }
            }

            // Gateway: the content servers in order of preference; the launcher probes all but the last, which is its fallback.
            app.MapGet("/content/gateway", (HttpRequest r) => Results.Json(new[] { $"{r.Scheme}://{r.Host}/", $"{r.Scheme}://{r.Host}/offline/" }));
            app.MapGet("/", () => "content server stand-in");
            app.MapGet("/api/cultures", (string culture) =>
                data["cultures"].AsArray().FirstOrDefault(c => (string)c["launcher_code"] == culture) is JsonNode c ? Results.Json(c) : Results.NotFound());
            // ContentService.GetMigrationVersions: app=<0 CScalp|1 BeldaRex>&is_beta=<True|False>; the answer depends on app only.
            app.MapGet("/api/terminalmigration", (HttpRequest r) =>
                data["terminalmigration"][r.Query["app"].ToString()] is JsonNode v ? Results.Json(v) : Results.NotFound());
            foreach (var (kind, push) in s_ContentPushes)
            {
                app.MapMethods($"/api/{kind}", new[] { "HEAD" }, (string culture) => Items(kind, culture).Length > 0 ? Results.Ok() : Results.NoContent());
                app.MapGet($"/api/{kind}/{{code}}", (string code) => Results.Json(new JsonArray(Items(kind, code))));
                app.MapPost($"/api/{kind}", async (JsonObject item) =>
                {
                    lock (data)
                    {
                        data[kind].AsArray().Add(item.DeepClone());
                    }
                    await hub.Clients.All.SendAsync(push, item);
                    return Results.Ok();
                });
            }
            app.MapHub<SignalsHub>("/hubs/signals");
        }

        #endregion
    }
}
