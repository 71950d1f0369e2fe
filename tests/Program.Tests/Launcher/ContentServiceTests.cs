using System.Globalization;
using System.Net.Http.Json;
using global::Launcher;
using global::Launcher.Entity;
using global::Launcher.Services;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using StandInServer;
using Xunit;

namespace Program.Tests.Launcher
{
    /// <summary>
    /// ContentService (static) against the stand-in content server and its gateway; its cache folder is a temp folder.
    /// SubAppSearchTests swaps ContentService.ApiClient, so both run in one collection.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class ContentServiceTests : IAsyncLifetime
    {
        private static readonly string[] s_CachedKinds = { "BannerContent", "CommunityContent", "SignalsContent", "CourseContent",
            "FooterContent", "ExchangeContent", "ReferralProgramsContent", "BooksContent" };
        private WebApplication m_App;
        private string m_Base;
        private string m_Folder;
        private readonly List<string> m_Updated = new List<string>();
        private bool m_BannerListDown;

        public async Task InitializeAsync()
        {
            m_App = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0" });
            // The banner list still answers HEAD but fails its GET while a test sets m_BannerListDown.
            m_App.Use((context, next) => m_BannerListDown && context.Request.Method == "GET" && context.Request.Path.StartsWithSegments("/api/v2/banners")
                ? Task.FromResult(context.Response.StatusCode = 500) : next());
            await m_App.StartAsync();
            m_Base = m_App.Urls.First() + "/";
            m_Folder = Directory.CreateTempSubdirectory().FullName;
            ContentService.AppDataFolder = m_Folder;
            global::Launcher.Properties.Settings.Default["Content_Gateway_Url"] = m_Base + "content/gateway";
            global::Launcher.Properties.Settings.Default["Content_BaseUrl"] = m_Base + "offline/";
            ContentService.ContentUpdated += m_Updated.Add;
        }

        public async Task DisposeAsync()
        {
            ContentService.ContentUpdated -= m_Updated.Add;
            await m_App.DisposeAsync();
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// A launcher start in the given UI culture, as the controller's Start runs it (culture looked up anew).
        /// </summary>
        private void Start(string culture)
        {
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            ContentService.ActiveCulture = null;
            m_Updated.Clear();
            ContentService.InitializeApi();
            ContentService.InitializeAsync(null).Wait();
        }

        [Fact]
        public async Task LoadsEveryKindOfItsCultureThroughTheGateway_AndRelaysItsCulturesPushedSignals()
        {
            Start("en-US");

            Assert.Equal(m_Base, ContentService.BaseUrl);
            Assert.Equal(s_CachedKinds.Append("RealTimeSignalsContent"), m_Updated);
            // The "en" items of content.json: the broadcast goes before the banner; the community button without an absolute url is dropped.
            Assert.Equal(new[] { "live1", "https://site.example/promo" }, ContentService.BannerContent.Banner.Select(b => b.Id == "live1" ? b.Id : b.Url));
            Assert.Equal("https://chat.example/en", Assert.Single(Assert.Single(ContentService.CommunityContent.Blocks).CmmBtnsEntities).Url);
            Assert.Equal("Crypto signals", Assert.Single(ContentService.SignalsContent.Blocks).Header);
            Assert.Equal(new[] { "Scalping 101", "Order flow" }, ContentService.CourseContent.Blocks.Select(c => c.Header));
            Assert.Equal("YouTube", Assert.Single(ContentService.FooterContent.FooterButtons).Title);
            Assert.Equal(new[] { "Exchange A", "Exchange B" }, ContentService.ExchangeContent.Exchanges.Select(e => e.Name));
            Assert.Equal("Fee discount", Assert.Single(ContentService.ReferralProgramsContent.ReferralPrograms).Text);
            Assert.Equal("Reading the tape", Assert.Single(ContentService.BooksContent.Books).Header);
            Assert.Equal(SignalSide.@long, Assert.Single(ContentService.RealTimeSignalsContent.Signals).Side);
            Assert.True(ContentService.GetMigrationVersions(MigrationApp.CScalp, false).AvailableMigration);

            // Signals added on the server reach SignalAdded through the hub, in order; the "ru" one is dropped.
            var received = new List<string>();
            ContentService.SignalAddedHandler added = s => { lock (received) { received.Add(s.Symbol); } };
            ContentService.SignalAdded += added;
            var http = new HttpClient();
            for (int i = 0; i < 50 && !received.Contains("ETHUSDT"); i++)
            {
                await http.PostAsJsonAsync(m_Base + "api/realtimesignals", new { id = 9, url = "https://signals.example/9", culture = "ru", symbol = "SBER", side = "short", created = DateTime.UtcNow });
                await http.PostAsJsonAsync(m_Base + "api/realtimesignals", new { id = 8, url = "https://signals.example/8", culture = "en", symbol = "ETHUSDT", side = "short", created = DateTime.UtcNow });
                await Task.Delay(200);
            }
            ContentService.SignalAdded -= added;
            Assert.Equal(new[] { "ETHUSDT" }, received.Distinct());
        }

        [Fact]
        public void BannerListThatFailsToLoadComesFromTheCache()
        {
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            var cached = new BannerContent { Banner = new List<BannerEntity> { new BannerEntity { Id = "cached", Url = "https://site.example/cached" } } };
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(m_Folder, ContentService.ContentsFolder)).FullName, ContentService.GetSaveFileName(cached.Name));
            File.WriteAllText(file, JsonConvert.SerializeObject(cached));
            m_BannerListDown = true;

            Start("ru-RU");

            Assert.Equal("https://site.example/cached", Assert.Single(ContentService.BannerContent.Banner).Url);
        }

        /// <summary>
        /// What the window's LoadContent makes of the built-in footer buttons and books: a Uri of each footer image
        /// and link, and one entry per book.
        /// </summary>
        private static void AssertDefaultsShow(int books)
        {
            Assert.NotEmpty(ContentService.FooterContent.FooterButtons);
            Assert.All(ContentService.FooterContent.FooterButtons, f => Assert.True(new Uri(f.Image).IsAbsoluteUri && new Uri(f.Url).IsAbsoluteUri));
            Assert.Equal(books, ContentService.BooksContent.Books.Count);
        }

        [Fact]
        public async Task CultureWithoutContentGetsDefaults_WhichTheCacheServesWithTheServerDown()
        {
            Start("de-DE");

            Assert.Equal("de", ContentService.ActiveCulture.code);
            Assert.Equal(s_CachedKinds, m_Updated);
            Assert.All(ContentService.ExchangeContent.Exchanges, e => Assert.True(e.DefaultContent));
            Assert.All(ContentService.SignalsContent.Blocks, b => Assert.True(b.DefaultContent));
            AssertDefaultsShow(0);
            Assert.Equal(8, Directory.GetFiles(Path.Combine(m_Folder, ContentService.ContentsFolder), "*_de-DE_es4.fsrsave").Length);

            // The next start reads the cache file: one exchange dropped from it shows.
            string file = Path.Combine(m_Folder, ContentService.ContentsFolder, ContentService.GetSaveFileName(ContentService.ExchangeContent.Name));
            var cached = JsonConvert.DeserializeObject<ExchangeContent>(File.ReadAllText(file));
            cached.Exchanges.RemoveAt(0);
            File.WriteAllText(file, JsonConvert.SerializeObject(cached));
            // A hub connection still opening would hold a graceful stop for 30 s: cut it short.
            await m_App.StopAsync(new CancellationTokenSource(500).Token);
            Start("de-DE");

            Assert.Null(ContentService.ActiveCulture);
            Assert.Equal(s_CachedKinds, m_Updated);
            Assert.Equal(cached.Exchanges.Select(e => e.Name), ContentService.ExchangeContent.Exchanges.Select(e => e.Name));

            // With the server down and no cache, an English start gets the built-in content; a Russian one gets the
            // Russian defaults: they are chosen by the two-letter code.
            Start("en-US");
            AssertDefaultsShow(0);
            Start("ru-RU");
            AssertDefaultsShow(4);
        }
    }
}
