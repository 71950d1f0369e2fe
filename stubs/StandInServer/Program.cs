// StandInServer: a small stand-in for the HTTP hosts this project talks to (traders-diaries accounts,
// update mirrors, content server, launch report, downloads). It is not any real server: it keeps its
// data in memory or in the small data files beside it, and serves only the routes the project calls.
// Start: dotnet run --project stubs/StandInServer -- --urls http://127.0.0.1:PORT
namespace StandInServer
{
    public static partial class StandIn
    {
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            builder.Services.AddSignalR();
            var app = builder.Build();
            MapDiaries(app);
            MapUpdates(app);
            MapLaunchReport(app);
            MapContent(app);
            MapSpecialVersions(app);
            MapDownloads(app);
            MapMigration(app);
            return app;
        }

        #region Routes (each in its own file)
        static partial void MapDiaries(WebApplication app);
        static partial void MapUpdates(WebApplication app);
        static partial void MapLaunchReport(WebApplication app);
        static partial void MapContent(WebApplication app);
        static partial void MapSpecialVersions(WebApplication app);
        static partial void MapDownloads(WebApplication app);
        static partial void MapMigration(WebApplication app);
        #endregion

        public static void Main(string[] args)
        {
            Build(args).Run();
        }
    }
}
