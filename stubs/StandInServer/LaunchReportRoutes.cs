// Stand-in for the licence host that takes the launcher's launch report (setting LaunchReport_Url,
// POST {mark, type, version, nonce} to /api/v1/launches/handle). It always refuses: every report gets
// 403 with a small JSON answer, and nothing from the report is kept. It grants nothing.
namespace StandInServer
{
    public static partial class StandIn
    {
        static partial void MapLaunchReport(WebApplication app)
        {
            app.MapPost("/api/v1/launches/handle", () =>
                Results.Json(new { accepted = false, error = "launch report refused" }, statusCode: StatusCodes.Status403Forbidden));
        }
    }
}
