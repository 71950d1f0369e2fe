/*
 * Loads localized launcher content from a web API: banners, community blocks, signals, courses,
 * footer buttons, exchanges, referral programs, books and real-time signals. Every set except
 * real-time signals falls back to JSON save files under the user's application data folder, and a
 * SignalR hub relays live changes as static events. InitializeApi must run first, because it picks
 * the base URL and creates ApiClient, which every request uses. InitializeAsync then prunes save
 * files of other versions, starts the hub, resolves ActiveCulture and runs each loader once. Each
 * loader swaps a new content object into its static property and raises ContentUpdated with that
 * property's name; the change poller reruns the same loaders on background tasks. Hub handlers
 * drop items whose culture differs from ActiveCulture, except BroadcastEnded, while ConnectHub and
 * the Closed handler share isReconnecting to keep a single retry loop.
 */
using ElsaRex.Network;
using Launcher;
using Launcher.Entity;
using Launcher.Models;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace Launcher.Services
{
	/// <summary>
	/// All state is static and shared by every caller, including the pool tasks the change poller
	/// starts, and no member takes a lock. Loaders publish a content set by assigning a whole new
	/// object in one step rather than editing the current one.
	/// </summary>
	internal class ContentService
	{
		/// <summary>
		/// Tuning for the manual retry loop in ConnectHub; see the delay computation there for how
		/// the three values combine.
		/// </summary>
		public static int ReconnectFastAttempts = 5;

		public static int ReconnectFastDelaySeconds = 15;

		public static int ReconnectSlowDelaySeconds = 600;

		public static string SaveExtension = ".fsrsave";

		/// <summary>
		/// Relative to AppDataFolder. Every file loader combines the two paths and creates the
		/// folder when it is missing before touching any file.
		/// </summary>
		public static string ContentsFolder = "ElsaRex/Contents";

		public static string AppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

		/// <summary>
		/// Part of every save file name through GetSaveFileName. InitializeAsync deletes files in
		/// the contents folder whose path lacks an underscore followed by this value, so changing
		/// it discards all saved content at the next start.
		/// </summary>
		public static string Version = "es4";

		/// <summary>
		/// Set by LoadCulture from the thread's UI culture. The file loaders pass its two-letter
		/// language to CreateDefault, so it has to be set before any of them runs.
		/// </summary>
		private static CultureInfo currentCulture;

		/// <summary>
		/// Culture record returned by api/cultures. While it is null, every web loader returns
		/// false and every culture-filtered hub message is dropped.
		/// </summary>
		public static Culture ActiveCulture;

		/// <summary>
		/// Created by InitializeApi, and every HTTP call in this class goes through it, so that
		/// method has to run before anything that makes a request.
		/// </summary>
		public static WebRequestHelper ApiClient;

		/// <summary>
		/// Unix time in milliseconds, sent as the timestamp parameter of api/changes. It advances
		/// only after a 200 response, so after a failed poll the next one asks again from the same
		/// point.
		/// </summary>
		public static long LastChangesTimestamp;

		/// <summary>
		/// Each content field starts as a newly constructed instance, so the public properties are
		/// non-null before any load has run.
		/// </summary>
		private static CommunityContent _communityContent = new CommunityContent();

		private static SignalsContent _signalsContent = new SignalsContent();

		private static CourseContent _courseContent = new CourseContent();

		private static BannerContent _bannerContent = new BannerContent();

		private static RealTimeSignalsContent _realTimeSignalsContent = new RealTimeSignalsContent();

		private static ReferralProgramsContent _referralProgramsContent = new ReferralProgramsContent();

		private static FooterContent _footerContent = new FooterContent();

		private static ExchangeContent _exchangeContent = new ExchangeContent();

		private static BooksContent _booksContent = new BooksContent();

		/// <summary>
		/// Root that the hub URL is resolved against. InitializeApi sets it to the same value it
		/// gives to ApiClient.
		/// </summary>
		public static string BaseUrl = string.Empty;

		/// <summary>
		/// Raised with the property name of the content set that was replaced or reset, for example
		/// CourseContent or BooksContent.
		/// </summary>
		public static event ContentUpdatedHandler ContentUpdated;

		/// <summary>
		/// The per-item events below are raised by the hub handlers after the culture filter. Those
		/// handlers never change the stored content objects, so subscribers have to apply each
		/// change themselves.
		/// </summary>
		public static event SignalAddedHandler SignalAdded;

		public static event ReferralProgramUpdatedHandler ReferralProgramUpdated;

		public static event ReferralProgramRemovedHandler ReferralProgramRemoved;

		public static event CourseContentUpdatedHandler CourseContentUpdated;

		public static event CourseContentRemovedHandler CourseContentRemoved;

		public static event ExchangeUpdatedHandler ExchangeUpdated;

		public static event ExchangeRemovedHandler ExchangeRemoved;

		public static event CommunityBlockUpdatedHandler CommunityBlockUpdated;

		public static event CommunityBlockRemovedHandler CommunityBlockRemoved;

		public static event CommunityContentUpdatedHandler CommunityContentUpdated;

		public static event CommunityContentRemovedHandler CommunityContentRemoved;

		public static event FooterButtonUpdatedHandler FooterButtonUpdated;

		public static event FooterButtonRemovedHandler FooterButtonRemoved;

		public static event SignalContentUpdatedHandler SignalContentUpdated;

		public static event SignalContentRemovedHandler SignalContentRemoved;

		public static event BannerUpdatedHandler BannerUpdated;

		public static event BannerRemovedHandler BannerRemoved;

		public static event BroadcastStartedHandler BroadcastStarted;

		public static event BroadcastEndedHandler BroadcastEnded;

		public static event BookUpdatedHandler BookUpdated;

		public static event BookRemovedHandler BookRemoved;

		/// <summary>
		/// Current SignalR connection. StartHubAsync replaces it on every attempt, and the Closed
		/// handler compares against it to ignore connections that were already replaced.
		/// </summary>
		private static HubConnection hubConnection;

        /// <summary>
        /// Loaders assign a new object through these setters, while the Reset methods mutate the
        /// current object in place. A reader that kept an earlier reference still sees the old set
        /// after a load.
        /// </summary>
        public static CommunityContent CommunityContent
        {
            get => _communityContent;
            set => _communityContent = value;
        }

        public static SignalsContent SignalsContent
        {
            get => _signalsContent;
            set => _signalsContent = value;
        }

        public static CourseContent CourseContent
        {
            get => _courseContent;
            set => _courseContent = value;
        }

        public static BannerContent BannerContent
        {
            get => _bannerContent;
            set => _bannerContent = value;
        }

        public static RealTimeSignalsContent RealTimeSignalsContent
        {
            get => _realTimeSignalsContent;
            set => _realTimeSignalsContent = value;
        }

        public static ReferralProgramsContent ReferralProgramsContent
        {
            get => _referralProgramsContent;
            set => _referralProgramsContent = value;
        }

        public static FooterContent FooterContent
        {
            get => _footerContent;
            set => _footerContent = value;
        }

        public static ExchangeContent ExchangeContent
        {
            get => _exchangeContent;
            set => _exchangeContent = value;
        }

        public static BooksContent BooksContent
        {
            get => _booksContent;
            set => _booksContent = value;
        }

        /// <summary>
        /// Builds a name that is specific to both culture and version. For a name of Books under UI
        /// culture en-US it returns Books_en-US_es4.fsrsave. The culture comes from the calling
        /// thread, not from currentCulture.
        /// </summary>
        public static string GetSaveFileName(string name)
		{
			return name + "_" + Thread.CurrentThread.CurrentUICulture.Name + "_" + Version + SaveExtension;
		}

		/// <summary>
		/// Sends the app as its numeric enum value and is_beta as True or False, the output of
		/// bool.ToString. Any status other than 200 yields null, and a body of JSON null also
		/// deserializes to null.
		/// </summary>
		public static MigrationVersions GetMigrationVersions(MigrationApp app, bool isBeta)
		{
			NameValueCollection nameValueCollection = new NameValueCollection();
			nameValueCollection.Add("app", ((int)app).ToString());
			nameValueCollection.Add("is_beta", isBeta.ToString());
			string value;
			HttpStatusCode httpStatusCode = ApiClient.Request("GET", "api/terminalmigration", out value, nameValueCollection);
			MigrationVersions result;
			if (httpStatusCode == HttpStatusCode.OK)
			{
				result = JsonConvert.DeserializeObject<MigrationVersions>(value);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Same request shape as GetMigrationVersions against api/terminalspecialversions, with the
		/// version type sent as its numeric enum value. Returns null on any status other than 200.
		/// </summary>
		public static SpecialVersion GetSpecialVersion(MigrationApp app, SpecialVersionType versionType)
		{
			NameValueCollection nameValueCollection = new NameValueCollection();
			nameValueCollection.Add("app", ((int)app).ToString());
			nameValueCollection.Add("version_type", ((int)versionType).ToString());
			string value;
			HttpStatusCode httpStatusCode = ApiClient.Request("GET", "api/terminalspecialversions", out value, nameValueCollection);
			SpecialVersion result;
			if (httpStatusCode == HttpStatusCode.OK)
			{
				result = JsonConvert.DeserializeObject<SpecialVersion>(value);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Records the UI culture before the request, so the file fallbacks still have a language
		/// when the API call fails. On a non-200 response ActiveCulture keeps its previous value,
		/// which may be null.
		/// </summary>
		private static void LoadCulture()
		{
			currentCulture = Thread.CurrentThread.CurrentUICulture;
			NameValueCollection nameValueCollection = new NameValueCollection();
			nameValueCollection.Add("culture", currentCulture.Name);
			string value;
			HttpStatusCode httpStatusCode = ApiClient.Request("GET", "api/cultures", out value, nameValueCollection);
			if (httpStatusCode == HttpStatusCode.OK)
			{
				ActiveCulture = JsonConvert.DeserializeObject<Culture>(value);
			}
		}

		/// <summary>
		/// Timer callback that asks api/changes which controllers changed since
		/// LastChangesTimestamp and reloads only those content sets. Each reload runs on its own
		/// pool task and is not awaited, so several loaders can run at once. Unknown names are
		/// ignored, and a name listed twice is reloaded twice.
		/// </summary>
		private static void OnChangesTimerElapsed(object sender, ElapsedEventArgs e)
		{
			NameValueCollection nameValueCollection = new NameValueCollection();
			nameValueCollection.Add("timestamp", LastChangesTimestamp.ToString());
			string value;
			HttpStatusCode httpStatusCode = ApiClient.Request("GET", "api/changes", out value, nameValueCollection);
			if (httpStatusCode == HttpStatusCode.OK)
			{
				foreach (ControllerChange controllerChange in JsonConvert.DeserializeObject<List<ControllerChange>>(value))
				{
					string name = controllerChange.Name;
					
					switch(name)
					{
						case "BannersController":
						{
							// Same web-then-file order as InitializeAsync; the other cases repeat
							// this pattern, each for its own content set.
							Task.Factory.StartNew(delegate()
							{
								if (!LoadBannersFromWeb())
								{
									LoadBannersFromFile();
								}
							});
							break;
						}
						case "CommunityBlockController":
						{
							Task.Factory.StartNew(delegate()
							{
								if (!LoadCommunityFromWeb())
								{
									LoadCommunityFromFile();
								}
							});
							break;
						}
						case "SignalsController":
						{
							Task.Factory.StartNew(delegate()
							{
								if (!LoadSignalsFromWeb())
								{
									LoadSignalsFromFile();
								}
							});
							break;
						}
						case "ReferralProgramsController":
						{
							Task.Factory.StartNew(delegate()
							{
								if (!LoadReferralProgramsFromWeb())
								{
									LoadReferralProgramsFromFile();
								}
							});
							break;
						}
						case "CoursesController":
						{
							Task.Factory.StartNew(delegate()
							{
								if (!LoadCoursesFromWeb())
								{
									LoadCoursesFromFile();
								}
							});
							break;
						}
						case "FooterButtonsController":
						{
							Task.Factory.StartNew(delegate()
							{
								if (!LoadFooterFromWeb())
								{
									LoadFooterFromFile();
								}
							});
							break;
						}
						case "ExchangesController":
						{
							Task.Factory.StartNew(delegate()
							{
								if (!LoadExchangesFromWeb())
								{
									LoadExchangesFromFile();
								}
							});
							break;
						}
						case "BooksController":
						{
							Task.Factory.StartNew(delegate()
							{
								if (!LoadBooksFromWeb())
								{
									LoadBooksFromFile();
								}
							});
							break;
						}
					}
				}
				// Read from the local clock as soon as the reloads are scheduled, not when they
				// finish.
				LastChangesTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			}
		}

		/// <summary>
		/// Chooses the API root. The locator list downloaded from the Content_Gateway_Url setting
		/// is tried first. The Content_BaseUrl setting is used when the download returns null or
		/// the locator yields a null or empty URL.
		/// </summary>
		public static void InitializeApi()
		{
			string text = string.Empty;
			
				string[] array = null;
				array = WebRequestHelper.DownloadUrlList(Launcher.Properties.Settings.Default.Content_Gateway_Url);
				text = Launcher.Properties.Settings.Default.Content_BaseUrl;

				string text2 = string.Empty;
				if (array == null)
				{
					text2 = text;
				}
				else
				{
					string text3 = WebRequestHelper.GetUrlFromLocator(array);
					if (!string.IsNullOrEmpty(text3))
					{
						text2 = text3;
					}
					else
					{
						text2 = text;
					}
					
				}
				BaseUrl = text2;
				ApiClient = new WebRequestHelper(text2);
            
        }

        /// <summary>
        /// Builds a fresh connection to hubs/signals under BaseUrl and tries to start it once. A
        /// failed start is swallowed and leaves State as Disconnected, which is the condition
        /// ConnectHub's loop tests.
        /// </summary>
        internal static async Task StartHubAsync()
        {
            // The connection this one replaces is disposed, so retries do not pile up connections.
            if (hubConnection != null)
            {
                await hubConnection.DisposeAsync();
            }
            // Uri resolves the relative path by standard rules: when BaseUrl's path does not end
            // in a slash, its last segment is replaced. A base path of /api gives /hubs/signals,
            // while /api/ gives /api/hubs/signals.
            hubConnection = await CreateHubConnection(new Uri(new Uri(BaseUrl), "hubs/signals").AbsoluteUri);
            try
            {
                await hubConnection.StartAsync(default(CancellationToken)).ConfigureAwait(continueOnCapturedContext: true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fire-and-forget retry loop. It starts the hub, then waits and restarts until State is
        /// Connected, and sets isReconnecting meanwhile so the Closed handler does not launch a
        /// second loop. Once connected, it loads the culture if the earlier call in InitializeAsync
        /// left ActiveCulture null.
        /// </summary>
        private static async void ConnectHub()
        {
            await StartHubAsync();
            int attempts = 0;
            while (hubConnection.State != HubConnectionState.Connected)
            {
                if (!isReconnecting)
                {
                    isReconnecting = true;
                }
                // attempts counts the retries already made, and the test is strictly greater than
                // ReconnectFastAttempts. With the defaults, attempts 0 through 5 wait 15 × 1000 =
                // 15000 ms each, so the first six retries are fast. From the seventh on, each
                // waits 600 × 1000 = 600000 ms, which is ten minutes.
                int delay = ReconnectFastDelaySeconds * 1000;
                if (attempts > ReconnectFastAttempts)
                {
                    delay = ReconnectSlowDelaySeconds * 1000;
                }
                await Task.Delay(delay);
                await StartHubAsync();
                attempts++;
            }
            // Cleared only after connecting. From here on, a later Closed event is free to start a
            // new loop.
            isReconnecting = false;
            if (hubConnection.State == HubConnectionState.Connected && ActiveCulture == null)
            {
                LoadCulture();
            }
        }

        /// <summary>
        /// Startup sequence. Its body contains no await, so it runs to completion synchronously on
        /// the caller's thread, including every blocking HTTP call and file read, and the returned
        /// task is already complete.
        /// </summary>
        public static async Task InitializeAsync(Action<string> callback)
        {
            string text = Path.Combine(AppDataFolder, ContentsFolder);
            if (Directory.Exists(text))
            {
                // The filter tests the full path returned by GetFiles for an underscore followed
                // by Version. Files for other cultures with the current version are kept.
                List<string> list = (from f in Directory.GetFiles(text)
                                     where !f.Contains("_" + Version)
                                     select f).ToList<string>();
                foreach (string text2 in list)
                {
                    if (File.Exists(text2))
                    {
                        File.Delete(text2);
                    }
                }
            }
            // Not awaited: ConnectHub returns control here at its first await that does not finish
            // at once. LoadCulture below therefore usually runs before the hub is connected, and
            // hub messages arriving before ActiveCulture is set are dropped.
            ConnectHub();
            // Must precede the loaders, because every web loader needs ActiveCulture.code and
            // every file loader needs currentCulture.
            LoadCulture();

            // Each set tries the web first and falls back to the saved file only when that returns
            // false. A false result for one set does not affect the sets after it.
            if (!LoadBannersFromWeb()) LoadBannersFromFile();

            if (!LoadCommunityFromWeb()) LoadCommunityFromFile();

            if (!LoadSignalsFromWeb()) LoadSignalsFromFile();

            if (!LoadCoursesFromWeb()) LoadCoursesFromFile();

            if (!LoadFooterFromWeb()) LoadFooterFromFile();

            if (!LoadExchangesFromWeb()) LoadExchangesFromFile();

            if (!LoadReferralProgramsFromWeb()) LoadReferralProgramsFromFile();

            if (!LoadBooksFromWeb()) LoadBooksFromFile();

            // Real-time signals have no file fallback. When this returns false,
            // RealTimeSignalsContent keeps whatever object it held before.
            LoadRealTimeSignalsFromWeb();
        }

        /// <summary>
        /// Banners combine two sources, regular banners and live broadcasts. Content is rebuilt
        /// when either source has loaded, so CreateFromWeb can receive null for one of its two
        /// lists.
        /// </summary>
        private static bool LoadBannersFromWeb()
		{
			bool result;
			if (ActiveCulture == null)
			{
				result = false;
			}
			else
			{
				bool flag = true;
				bool flag2 = true;
				List<Banner> banner = null;
				List<BroadcastBanner> bannerBroadcast = null;
				NameValueCollection nameValueCollection = new NameValueCollection();
				nameValueCollection.Add("culture", ActiveCulture.code);
				string value;
				// Unlike the 204-checking loaders, any status other than 200 from this HEAD skips
				// the regular-banner GET.
				HttpStatusCode httpStatusCode = ApiClient.Request("HEAD", "api/v2/banners", out value, nameValueCollection);
				if (httpStatusCode != HttpStatusCode.OK)
				{
					flag = false;
				}
				if (flag)
				{
					flag = false;
					string queryString = "api/v2/banners/" + ActiveCulture.code;
					string value2;
					HttpStatusCode httpStatusCode2 = ApiClient.Request("GET", queryString, out value2, null);
					if (httpStatusCode2 == HttpStatusCode.OK)
					{
						List<Banner> list = JsonConvert.DeserializeObject<List<Banner>>(value2);
						if (list != null)
						{
							banner = list;
							flag = true;
						}
					}
				}
				// The broadcast source is queried even when the regular banners failed, so banner
				// content can be rebuilt from broadcasts alone.
				nameValueCollection = new NameValueCollection();
				nameValueCollection.Add("culture", ActiveCulture.code);
				if (ApiClient.Request("HEAD", "api/youtubebroadcast", out value, nameValueCollection) != HttpStatusCode.OK)
				{
					flag2 = false;
				}
				if (flag2)
				{
					flag2 = false;
					string queryString2 = "api/youtubebroadcast/" + ActiveCulture.code;
					string value3;
					HttpStatusCode httpStatusCode3 = ApiClient.Request("GET", queryString2, out value3, null);
					if (httpStatusCode3 == HttpStatusCode.OK)
					{
						List<BroadcastBanner> list2 = JsonConvert.DeserializeObject<List<BroadcastBanner>>(value3);
						if (list2 != null)
						{
							bannerBroadcast = list2;
							flag2 = true;
						}
					}
				}
				// Each flag is true only when its HEAD and its GET returned 200 with a non-null body;
				// otherwise its list stays null.
				if (flag || flag2)
				{
					BannerContent bannerContent = new BannerContent();
					bannerContent.CreateFromWeb(banner, bannerBroadcast);
					BannerContent = bannerContent;
					// Invoked without a null check, so at least one subscriber must be attached
					// before any loader runs: Start() subscribes before it loads.
					ContentUpdated("BannerContent");
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// The HEAD serves only as a 204 check: any other status, including an error, goes on to
		/// the GET. Only a 200 GET with a non-null list replaces CommunityContent; every other path
		/// returns false and leaves the current content as it is.
		/// </summary>
		private static bool LoadCommunityFromWeb()
		{
			bool result;
			if (ActiveCulture == null)
			{
				result = false;
			}
			else
			{
				NameValueCollection nameValueCollection = new NameValueCollection();
				nameValueCollection.Add("culture", ActiveCulture.code);
				string value;
				HttpStatusCode httpStatusCode = ApiClient.Request("HEAD", "api/CommunityBlock", out value, nameValueCollection);
				if (httpStatusCode == HttpStatusCode.NoContent)
				{
					result = false;
				}
				else
				{
					string queryString = "api/CommunityBlock/" + ActiveCulture.code;
					string value2;
					HttpStatusCode httpStatusCode2 = ApiClient.Request("GET", queryString, out value2, null);
					if (httpStatusCode2 == HttpStatusCode.OK)
					{
						List<CommunityBlock> list = JsonConvert.DeserializeObject<List<CommunityBlock>>(value2);
						if (list != null)
						{
							CommunityContent communityContent = new CommunityContent();
							communityContent.CreateFromWeb(list);
							CommunityContent = communityContent;
							ContentUpdated("CommunityContent");
							return true;
						}
					}
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Same HEAD-then-GET steps as LoadCommunityFromWeb, building SignalsContent from a list of
		/// ContentButton items.
		/// </summary>
		private static bool LoadSignalsFromWeb()
		{
			bool result;
			if (ActiveCulture == null)
			{
				result = false;
			}
			else
			{
				NameValueCollection nameValueCollection = new NameValueCollection();
				nameValueCollection.Add("culture", ActiveCulture.code);
				string value;
				HttpStatusCode httpStatusCode = ApiClient.Request("HEAD", "api/signals", out value, nameValueCollection);
				if (httpStatusCode == HttpStatusCode.NoContent)
				{
					result = false;
				}
				else
				{
					string queryString = "api/signals/" + ActiveCulture.code;
					string value2;
					HttpStatusCode httpStatusCode2 = ApiClient.Request("GET", queryString, out value2, null);
					if (httpStatusCode2 == HttpStatusCode.OK)
					{
						List<ContentButton> list = JsonConvert.DeserializeObject<List<ContentButton>>(value2);
						if (list != null)
						{
							SignalsContent signalsContent = new SignalsContent();
							signalsContent.CreateFromWeb(list);
							SignalsContent = signalsContent;
							ContentUpdated("SignalsContent");
							return true;
						}
					}
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Configures a connection without starting it. No await runs inside, so the returned task
		/// is already complete. Handlers are bound by hub method name, and each type argument must
		/// match the payload the server sends under that name.
		/// </summary>
		private static async Task<HubConnection> CreateHubConnection(string url)
        {
            HubConnection connection = new HubConnectionBuilder()
                .WithUrl(url)
                .WithAutomaticReconnect()
                .AddJsonProtocol(delegate (JsonHubProtocolOptions options)
                {
                    // A null naming policy makes System.Text.Json match payload properties to
                    // member names as declared instead of converting them to camelCase, so fields
                    // such as image_alternative and videoId map as written.
                    options.PayloadSerializerOptions.PropertyNamingPolicy = null;
                })
                .Build();
            connection.Closed += async delegate (Exception error)
            {
                // error is null when the connection closed without an exception, in which case
                // this prints an empty line.
                Console.WriteLine(error?.Message);
                // Restarts the manual retry loop only when the current connection is fully
                // disconnected and no loop is already running, so two loops never race on
                // hubConnection; a replaced connection that StartHubAsync disposes starts none.
                if (hubConnection == connection && hubConnection.State == HubConnectionState.Disconnected && !isReconnecting)
                {
                    ConnectHub();
                }
            };
            connection.On<RealTimeSignal>("AddedNewSignal", AddedNewSignal);
            connection.On<BroadcastBanner>("BroadcastStarted", OnBroadcastStarted);
            connection.On<ReferralProgram>("UpdatedReferralProgram", UpdatedReferralProgram);
            connection.On<ReferralProgram>("RemovedReferralProgram", RemovedReferralProgram);
            connection.On<ContentButton>("UpdatedCourseContent", UpdatedCourseContent);
            connection.On<ContentButton>("RemovedCourseContent", RemovedCourseContent);
            connection.On<Exchange>("UpdatedExchangeContent", UpdatedExchangeContent);
            connection.On<Exchange>("RemovedExchangeContent", RemovedExchangeContent);
            connection.On<CommunityBlock>("UpdatedCommunityBlockContent", UpdatedCommunityBlockContent);
            connection.On<CommunityBlock>("RemovedCommunityBlockContent", RemovedCommunityBlockContent);
            connection.On<CommunityContentWrapper>("UpdatedCommunityContent", UpdatedCommunityContent);
            connection.On<CommunityBlockContent>("RemovedCommunityContent", RemovedCommunityContent);
            connection.On<FooterButton>("UpdatedFooterContent", UpdatedFooterContent);
            connection.On<FooterButton>("RemovedFooterContent", RemovedFooterContent);
            connection.On<ContentButton>("UpdatedSignalContent", UpdatedSignalContent);
            connection.On<ContentButton>("RemovedSignalContent", RemovedSignalContent);
            connection.On<Banner>("UpdatedBanner", UpdatedBanner);
            connection.On<Banner>("RemovedBanner", RemovedBanner);
            connection.On<Book>("UpdatedBook", UpdatedBook);
            connection.On<Book>("RemovedBook", RemovedBook);
            connection.On<string>("BroadcastEnded", OnBroadcastEnded);
            return connection;
        }

        /// <summary>
        /// Stricter than the 204-checking loaders: the HEAD must return 200 before the GET is
        /// attempted.
        /// </summary>
        private static bool LoadReferralProgramsFromWeb()
        {
            bool result;
            if (ActiveCulture == null)
            {
                result = false;
            }
            else
            {
                NameValueCollection nameValueCollection = new NameValueCollection();
                nameValueCollection.Add("culture", ActiveCulture.code);
                string value;
                HttpStatusCode httpStatusCode = ApiClient.Request("HEAD", "api/referralprograms", out value, nameValueCollection);
                if (httpStatusCode != HttpStatusCode.OK)
                {
                    result = false;
                }
                else
                {
                    string queryString = "api/referralprograms/" + ActiveCulture.code;
                    string value2;
                    HttpStatusCode httpStatusCode2 = ApiClient.Request("GET", queryString, out value2, null);
                    if (httpStatusCode2 == HttpStatusCode.OK)
                    {
                        List<ReferralProgram> list = JsonConvert.DeserializeObject<List<ReferralProgram>>(value2);
                        if (list != null)
                        {
                            ReferralProgramsContent referralProgramsContent = new ReferralProgramsContent();
                            referralProgramsContent.CreateFromWeb(list);
                            ReferralProgramsContent = referralProgramsContent;
                            ContentUpdated("ReferralProgramsContent");
                            return true;
                        }
                    }
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// When the save file does not exist, it is seeded with CreateDefault output; then the file
        /// is always read back and replaces ReferralProgramsContent. A file that deserializes to
        /// null leaves the current content and raises no event. The other file loaders follow these
        /// same steps.
        /// </summary>
        private static void LoadReferralProgramsFromFile()
		{
			string text = Path.Combine(AppDataFolder, ContentsFolder);
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			string path = Path.Combine(text, GetSaveFileName(ReferralProgramsContent.Name));
			if (!File.Exists(path))
			{
				ReferralProgramsContent referralProgramsContent = new ReferralProgramsContent();
				referralProgramsContent.CreateDefault();
				string value = JsonConvert.SerializeObject(referralProgramsContent, Formatting.Indented);
				// OpenOrCreate creates the file that was just found missing.
				// Encoding.UTF8.GetBytes writes no byte-order mark, and the UTF-8 reader below
				// reads the file either way.
				using (FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(value);
					fileStream.Write(bytes, 0, bytes.Length);
				}
			}
			using (FileStream fileStream2 = new FileStream(path, FileMode.OpenOrCreate))
			{
				using (StreamReader streamReader = new StreamReader(fileStream2, Encoding.UTF8))
				{
					// Replace makes Json.NET assign new lists and objects from the saved values
					// instead of adding into ones the constructor already created, so saved items
					// are not merged with constructor contents.
					ReferralProgramsContent referralProgramsContent2 = JsonConvert.DeserializeObject<ReferralProgramsContent>(streamReader.ReadToEnd(), new JsonSerializerSettings
					{
						ObjectCreationHandling = ObjectCreationHandling.Replace
					});
					if (referralProgramsContent2 != null)
					{
						ReferralProgramsContent = referralProgramsContent2;
						ContentUpdated("ReferralProgramsContent");
					}
				}
			}
		}

        /// <summary>
        /// Same 204-check HEAD followed by a GET as LoadSignalsFromWeb, also deserializing
        /// ContentButton items, but against api/courses and storing into CourseContent.
        /// </summary>
        private static bool LoadCoursesFromWeb()
        {
            bool result;
            if (ActiveCulture == null)
            {
                result = false;
            }
            else
            {
                NameValueCollection nameValueCollection = new NameValueCollection();
                nameValueCollection.Add("culture", ActiveCulture.code);
                string value;
                HttpStatusCode httpStatusCode = ApiClient.Request("HEAD", "api/courses", out value, nameValueCollection);
                if (httpStatusCode == HttpStatusCode.NoContent)
                {
                    result = false;
                }
                else
                {
                    string queryString = "api/courses/" + ActiveCulture.code;
                    string value2;
                    HttpStatusCode httpStatusCode2 = ApiClient.Request("GET", queryString, out value2, null);
                    if (httpStatusCode2 == HttpStatusCode.OK)
                    {
                        List<ContentButton> list = JsonConvert.DeserializeObject<List<ContentButton>>(value2);
                        if (list != null)
                        {
                            CourseContent courseContent = new CourseContent();
                            courseContent.CreateFromWeb(list);
                            CourseContent = courseContent;
                            ContentUpdated("CourseContent");
                            return true;
                        }
                    }
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Defaults here depend on currentCulture's two-letter language, so LoadCulture must
        /// already have run. Otherwise the steps match LoadReferralProgramsFromFile.
        /// </summary>
        private static void LoadCommunityFromFile()
		{
			string text = Path.Combine(AppDataFolder, ContentsFolder);
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			string path = Path.Combine(text, GetSaveFileName(CommunityContent.Name));
			if (!File.Exists(path))
			{
				CommunityContent communityContent = new CommunityContent();
				communityContent.CreateDefault(currentCulture.TwoLetterISOLanguageName);
				string value = JsonConvert.SerializeObject(communityContent, Formatting.Indented);
				using (FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(value);
					fileStream.Write(bytes, 0, bytes.Length);
				}
			}
			using (FileStream fileStream2 = new FileStream(path, FileMode.OpenOrCreate))
			{
				using (StreamReader streamReader = new StreamReader(fileStream2, Encoding.UTF8))
				{
					CommunityContent communityContent2 = JsonConvert.DeserializeObject<CommunityContent>(streamReader.ReadToEnd(), new JsonSerializerSettings
					{
						ObjectCreationHandling = ObjectCreationHandling.Replace
					});
					if (communityContent2 != null)
					{
						CommunityContent = communityContent2;
						ContentUpdated("CommunityContent");
					}
				}
			}
		}

		/// <summary>
		/// Seed-then-read steps for signals, with language-specific defaults taken from
		/// currentCulture.
		/// </summary>
		private static void LoadSignalsFromFile()
		{
			string text = Path.Combine(AppDataFolder, ContentsFolder);
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			string path = Path.Combine(text, GetSaveFileName(SignalsContent.Name));
			if (!File.Exists(path))
			{
				SignalsContent signalsContent = new SignalsContent();
				signalsContent.CreateDefault(currentCulture.TwoLetterISOLanguageName);
				string value = JsonConvert.SerializeObject(signalsContent, Formatting.Indented);
				using (FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(value);
					fileStream.Write(bytes, 0, bytes.Length);
				}
			}
			using (FileStream fileStream2 = new FileStream(path, FileMode.OpenOrCreate))
			{
				using (StreamReader streamReader = new StreamReader(fileStream2, Encoding.UTF8))
				{
					SignalsContent signalsContent2 = JsonConvert.DeserializeObject<SignalsContent>(streamReader.ReadToEnd(), new JsonSerializerSettings
					{
						ObjectCreationHandling = ObjectCreationHandling.Replace
					});
					if (signalsContent2 != null)
					{
						SignalsContent = signalsContent2;
						ContentUpdated("SignalsContent");
					}
				}
			}
		}

		/// <summary>
		/// Seed-then-read steps for courses, with language-specific defaults taken from
		/// currentCulture.
		/// </summary>
		private static void LoadCoursesFromFile()
		{
			string text = Path.Combine(AppDataFolder, ContentsFolder);
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			string path = Path.Combine(text, GetSaveFileName(CourseContent.Name));
			if (!File.Exists(path))
			{
				CourseContent courseContent = new CourseContent();
				courseContent.CreateDefault(currentCulture.TwoLetterISOLanguageName);
				string value = JsonConvert.SerializeObject(courseContent, Formatting.Indented);
				using (FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(value);
					fileStream.Write(bytes, 0, bytes.Length);
				}
			}
			using (FileStream fileStream2 = new FileStream(path, FileMode.OpenOrCreate))
			{
				using (StreamReader streamReader = new StreamReader(fileStream2, Encoding.UTF8))
				{
					CourseContent courseContent2 = JsonConvert.DeserializeObject<CourseContent>(streamReader.ReadToEnd(), new JsonSerializerSettings
					{
						ObjectCreationHandling = ObjectCreationHandling.Replace
					});
					if (courseContent2 != null)
					{
						CourseContent = courseContent2;
						ContentUpdated("CourseContent");
					}
				}
			}
		}

		/// <summary>
		/// Banner defaults take no language argument, so this fallback does not depend on
		/// currentCulture.
		/// </summary>
		private static void LoadBannersFromFile()
		{
			string path = Path.Combine(AppDataFolder, ContentsFolder);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			string path2 = Path.Combine(path, GetSaveFileName(BannerContent.Name));
			if (!File.Exists(path2))
			{
				BannerContent bannerContent = new BannerContent();
				bannerContent.CreateDefault();
				string value = JsonConvert.SerializeObject(bannerContent, Formatting.Indented);
				using (FileStream fileStream = new FileStream(path2, FileMode.OpenOrCreate))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(value);
					fileStream.Write(bytes, 0, bytes.Length);
				}
			}
			using (FileStream fileStream2 = new FileStream(path2, FileMode.OpenOrCreate))
			{
				using (StreamReader streamReader = new StreamReader(fileStream2, Encoding.UTF8))
				{
					BannerContent bannerContent2 = JsonConvert.DeserializeObject<BannerContent>(streamReader.ReadToEnd(), new JsonSerializerSettings
					{
						ObjectCreationHandling = ObjectCreationHandling.Replace
					});
					if (bannerContent2 != null)
					{
						BannerContent = bannerContent2;
						ContentUpdated("BannerContent");
					}
				}
			}
		}

		/// <summary>
		/// Reads the saved banner file, seeding it with defaults first if it is absent, and returns
		/// only its Banner list. It neither assigns BannerContent nor raises ContentUpdated, and it
		/// returns null when the file deserializes to null.
		/// </summary>
		private static List<BannerEntity> ReadSavedBanners()
		{
			string path = Path.Combine(AppDataFolder, ContentsFolder);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			string path2 = Path.Combine(path, GetSaveFileName(BannerContent.Name));
			if (!File.Exists(path2))
			{
				BannerContent bannerContent = new BannerContent();
				bannerContent.CreateDefault();
				string value = JsonConvert.SerializeObject(bannerContent, Formatting.Indented);
				using (FileStream fileStream = new FileStream(path2, FileMode.OpenOrCreate))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(value);
					fileStream.Write(bytes, 0, bytes.Length);
				}
			}
			using (FileStream fileStream2 = new FileStream(path2, FileMode.OpenOrCreate))
			{
				using (StreamReader streamReader = new StreamReader(fileStream2, Encoding.UTF8))
				{
					BannerContent bannerContent2 = JsonConvert.DeserializeObject<BannerContent>(streamReader.ReadToEnd(), new JsonSerializerSettings
					{
						ObjectCreationHandling = ObjectCreationHandling.Replace
					});
					if (bannerContent2 != null)
					{
						return bannerContent2.Banner;
					}
				}
			}
			return null;
		}  

		/// <summary>
		/// 204-check HEAD followed by a GET of FooterButton items from api/footerbuttons.
		/// </summary>
		private static bool LoadFooterFromWeb()
        {
			bool result;
			if (ActiveCulture == null)
			{
				result = false;
			}
			else
			{
				NameValueCollection nameValueCollection = new NameValueCollection();
				nameValueCollection.Add("culture", ActiveCulture.code);
				string value;
				HttpStatusCode httpStatusCode = ApiClient.Request("HEAD", "api/footerbuttons", out value, nameValueCollection);
				if (httpStatusCode == HttpStatusCode.NoContent)
				{
					result = false;
				}
				else
				{
					string queryString = "api/footerbuttons/" + ActiveCulture.code;
					string value2;
					HttpStatusCode httpStatusCode2 = ApiClient.Request("GET", queryString, out value2, null);
					if (httpStatusCode2 == HttpStatusCode.OK)
					{
						List<FooterButton> list = JsonConvert.DeserializeObject<List<FooterButton>>(value2);
						if (list != null)
						{
							FooterContent footerContent = new FooterContent();
							footerContent.CreateFromWeb(list);
							FooterContent = footerContent;
							ContentUpdated("FooterContent");
							return true;
						}
					}
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Seed-then-read steps for footer buttons, with language-specific defaults taken from
		/// currentCulture.
		/// </summary>
		private static void LoadFooterFromFile()
		{
			string text = Path.Combine(AppDataFolder, ContentsFolder);
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			string path = Path.Combine(text, GetSaveFileName(FooterContent.Name));
			if (!File.Exists(path))
			{
				FooterContent footerContent = new FooterContent();
				footerContent.CreateDefault(currentCulture.TwoLetterISOLanguageName);
				string value = JsonConvert.SerializeObject(footerContent, Formatting.Indented);
				using (FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(value);
					fileStream.Write(bytes, 0, bytes.Length);
				}
			}
			using (FileStream fileStream2 = new FileStream(path, FileMode.OpenOrCreate))
			{
				using (StreamReader streamReader = new StreamReader(fileStream2, Encoding.UTF8))
				{
					FooterContent footerContent2 = JsonConvert.DeserializeObject<FooterContent>(streamReader.ReadToEnd(), new JsonSerializerSettings
					{
						ObjectCreationHandling = ObjectCreationHandling.Replace
					});
					if (footerContent2 != null)
					{
						FooterContent = footerContent2;
						ContentUpdated("FooterContent");
					}
				}
			}
		}

		/// <summary>
		/// 204-check HEAD followed by a GET of Exchange items from api/exchanges.
		/// </summary>
		private static bool LoadExchangesFromWeb()
		{
			bool result;
			if (ActiveCulture == null)
			{
				result = false;
			}
			else
			{
				NameValueCollection nameValueCollection = new NameValueCollection();
				nameValueCollection.Add("culture", ActiveCulture.code);
				string value;
				HttpStatusCode httpStatusCode = ApiClient.Request("HEAD", "api/exchanges", out value, nameValueCollection);
				if (httpStatusCode == HttpStatusCode.NoContent)
				{
					result = false;
				}
				else
				{
					string queryString = "api/exchanges/" + ActiveCulture.code;
					string value2;
					HttpStatusCode httpStatusCode2 = ApiClient.Request("GET", queryString, out value2, null);
					if (httpStatusCode2 == HttpStatusCode.OK)
					{
						List<Exchange> list = JsonConvert.DeserializeObject<List<Exchange>>(value2);
						if (list != null)
						{
							ExchangeContent exchangeContent = new ExchangeContent();
							exchangeContent.CreateFromWeb(list);
							ExchangeContent = exchangeContent;
							ContentUpdated("ExchangeContent");
							return true;
						}
					}
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Like the banner fallback, exchange defaults take no language argument.
		/// </summary>
		private static void LoadExchangesFromFile()
		{
			string text = Path.Combine(AppDataFolder, ContentsFolder);
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			string path = Path.Combine(text, GetSaveFileName(ExchangeContent.Name));
			if (!File.Exists(path))
			{
				ExchangeContent exchangeContent = new ExchangeContent();
				exchangeContent.CreateDefault();
				string value = JsonConvert.SerializeObject(exchangeContent, Formatting.Indented);
				using (FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(value);
					fileStream.Write(bytes, 0, bytes.Length);
				}
			}
			using (FileStream fileStream2 = new FileStream(path, FileMode.OpenOrCreate))
			{
				using (StreamReader streamReader = new StreamReader(fileStream2, Encoding.UTF8))
				{
					ExchangeContent exchangeContent2 = JsonConvert.DeserializeObject<ExchangeContent>(streamReader.ReadToEnd(), new JsonSerializerSettings
					{
						ObjectCreationHandling = ObjectCreationHandling.Replace
					});
					if (exchangeContent2 != null)
					{
						ExchangeContent = exchangeContent2;
						ContentUpdated("ExchangeContent");
					}
				}
			}
		}

		/// <summary>
		/// 204-check HEAD followed by a GET of Book items from api/books.
		/// </summary>
		private static bool LoadBooksFromWeb()
		{
			bool result;
			if (ActiveCulture == null)
			{
				result = false;
			}
			else
			{
				NameValueCollection nameValueCollection = new NameValueCollection();
				nameValueCollection.Add("culture", ActiveCulture.code);
				string value;
				HttpStatusCode httpStatusCode = ApiClient.Request("HEAD", "api/books", out value, nameValueCollection);
				if (httpStatusCode == HttpStatusCode.NoContent)
				{
					result = false;
				}
				else
				{
					string queryString = "api/books/" + ActiveCulture.code;
					string value2;
					HttpStatusCode httpStatusCode2 = ApiClient.Request("GET", queryString, out value2, null);
					if (httpStatusCode2 == HttpStatusCode.OK)
					{
						List<Book> list = JsonConvert.DeserializeObject<List<Book>>(value2);
						if (list != null)
						{
							BooksContent booksContent = new BooksContent();
							booksContent.CreateFromWeb(list);
							BooksContent = booksContent;
							ContentUpdated("BooksContent");
							return true;
						}
					}
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Seed-then-read steps for books, with language-specific defaults taken from
		/// currentCulture.
		/// </summary>
		private static void LoadBooksFromFile()
		{
			string text = Path.Combine(AppDataFolder, ContentsFolder);
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			string path = Path.Combine(text, GetSaveFileName(BooksContent.Name));
			if (!File.Exists(path))
			{
				BooksContent booksContent = new BooksContent();
				booksContent.CreateDefault(currentCulture.TwoLetterISOLanguageName);
				string value = JsonConvert.SerializeObject(booksContent, Formatting.Indented);
				using (FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(value);
					fileStream.Write(bytes, 0, bytes.Length);
				}
			}
			using (FileStream fileStream2 = new FileStream(path, FileMode.OpenOrCreate))
			{
				using (StreamReader streamReader = new StreamReader(fileStream2, Encoding.UTF8))
				{
					BooksContent booksContent2 = JsonConvert.DeserializeObject<BooksContent>(streamReader.ReadToEnd(), new JsonSerializerSettings
					{
						ObjectCreationHandling = ObjectCreationHandling.Replace
					});
					if (booksContent2 != null)
					{
						BooksContent = booksContent2;
						ContentUpdated("BooksContent");
					}
				}
			}
		}

		/// <summary>
		/// Requires a 200 HEAD, as the referral-program loader does. It is only called from
		/// InitializeAsync and has no file counterpart, so its result is discarded there.
		/// </summary>
		private static bool LoadRealTimeSignalsFromWeb()
		{
			bool result;
			if (ActiveCulture == null)
			{
				result = false;
			}
			else
			{
				NameValueCollection nameValueCollection = new NameValueCollection();
				nameValueCollection.Add("culture", ActiveCulture.code);
				string value;
				HttpStatusCode httpStatusCode = ApiClient.Request("HEAD", "api/realtimesignals", out value, nameValueCollection);
				if (httpStatusCode != HttpStatusCode.OK)
				{
					result = false;
				}
				else
				{
					string queryString = "api/realtimesignals/" + ActiveCulture.code;
					string value2;
					HttpStatusCode httpStatusCode2 = ApiClient.Request("GET", queryString, out value2, null);
					if (httpStatusCode2 == HttpStatusCode.OK)
					{
						List<RealTimeSignal> list = JsonConvert.DeserializeObject<List<RealTimeSignal>>(value2);
						if (list != null)
						{
							RealTimeSignalsContent realTimeSignalsContent = new RealTimeSignalsContent();
							realTimeSignalsContent.CreateFromWeb(list);
							RealTimeSignalsContent = realTimeSignalsContent;
							ContentUpdated("RealTimeSignalsContent");
							return true;
						}
					}
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Turns a hub payload into the entity that SignalAdded subscribers receive. Enum.Parse is
		/// case-sensitive and throws when side does not name a SignalSide member.
		/// </summary>
		private static void AddedNewSignal(RealTimeSignal newItem)
		{
			if (ActiveCulture == null || ActiveCulture.code != newItem.culture)
			{
				return;
			}
			RealTimeSignalEntity obj = new RealTimeSignalEntity
			{
				Url = newItem.url,
				Symbol = newItem.symbol,
				Side = (SignalSide)Enum.Parse(typeof(SignalSide), newItem.side),
				Culture = newItem.culture,
				Created = newItem.created
			};
			SignalAdded?.Invoke(obj);
		}

		/// <summary>
		/// This handler and the similar ones below forward the item unchanged, and only when
		/// ActiveCulture is loaded and its code equals the item's culture.
		/// </summary>
		private static void UpdatedReferralProgram(ReferralProgram item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			ReferralProgramUpdated?.Invoke(item);
		}

		private static void RemovedReferralProgram(ReferralProgram item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			ReferralProgramRemoved?.Invoke(item);
		}

		private static void UpdatedCourseContent(ContentButton item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			CourseContentUpdated?.Invoke(item);
		}

		private static void RemovedCourseContent(ContentButton item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			CourseContentRemoved?.Invoke(item);
		}

		private static void UpdatedExchangeContent(Exchange item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			ExchangeUpdated?.Invoke(item);
		}

		private static void RemovedExchangeContent(Exchange item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			ExchangeRemoved?.Invoke(item);
		}

		private static void UpdatedCommunityBlockContent(CommunityBlock item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			CommunityBlockUpdated?.Invoke(item);
		}

		private static void RemovedCommunityBlockContent(CommunityBlock item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			CommunityBlockRemoved?.Invoke(item);
		}

		/// <summary>
		/// The culture lives on the wrapped content. If content is null, the null culture is
		/// compared with the code, and the wrapper is forwarded only when that code is also null.
		/// </summary>
		private static void UpdatedCommunityContent(CommunityContentWrapper item)
		{
			if (ActiveCulture != null && ActiveCulture.code == item.content?.culture)
			{
				CommunityContentUpdated?.Invoke(item);
			}
		}

		private static void RemovedCommunityContent(CommunityBlockContent item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			CommunityContentRemoved?.Invoke(item);
		}

		private static void UpdatedFooterContent(FooterButton item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			FooterButtonUpdated?.Invoke(item);
		}

		private static void RemovedFooterContent(FooterButton item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			FooterButtonRemoved?.Invoke(item);
		}

		private static void UpdatedSignalContent(ContentButton item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			SignalContentUpdated?.Invoke(item);
		}

		private static void RemovedSignalContent(ContentButton item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			SignalContentRemoved?.Invoke(item);
		}

		private static void UpdatedBanner(Banner item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			BannerUpdated?.Invoke(item);
		}

		private static void RemovedBanner(Banner item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			BannerRemoved?.Invoke(item);
		}

		private static void UpdatedBook(Book item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			BookUpdated?.Invoke(item);
		}

		private static void RemovedBook(Book item)
		{
			if (ActiveCulture == null || ActiveCulture.code != item.culture)
			{
				return;
			}
			BookRemoved?.Invoke(item);
		}

		/// <summary>
		/// Copies the payload fields onto the entity; for example, image_alternative becomes
		/// AlternativeImage.
		/// </summary>
		private static void OnBroadcastStarted(BroadcastBanner banner)
		{
			if (ActiveCulture == null || ActiveCulture.code != banner.culture)
			{
				return;
			}
			BroadcastBannerEntity obj = new BroadcastBannerEntity
			{
				Url = banner.url,
				Image = banner.image,
				AlternativeImage = banner.image_alternative,
				VideoId = banner.videoId,
				Culture = banner.culture
			};
			BroadcastStarted?.Invoke(obj);
		}

		/// <summary>
		/// No culture filter here: the end message carries only an id, so every subscriber receives
		/// every ended broadcast.
		/// </summary>
		private static void OnBroadcastEnded(string broadcastId)
		{
			BroadcastEnded?.Invoke(broadcastId);
		}

		/// <summary>
		/// Restores defaults in memory only. The list is emptied in place, CreateDefault runs on
		/// the same instance, and the saved file is left unchanged. Each step tolerates null, and
		/// the event fires even when there was nothing to reset.
		/// </summary>
		public static void ResetReferralPrograms()
		{
			ReferralProgramsContent?.ReferralPrograms?.Clear();
			ReferralProgramsContent?.CreateDefault();
			ContentUpdated?.Invoke("ReferralProgramsContent");
		}

		public static void ResetCourses()
		{
			CourseContent?.Blocks?.Clear();
			// currentCulture may still be null here, in which case CreateDefault receives null as
			// the language.
			CourseContent?.CreateDefault(currentCulture?.TwoLetterISOLanguageName);
			ContentUpdated?.Invoke("CourseContent");
		}

		public static void ResetExchanges()
		{
			ExchangeContent?.Exchanges?.Clear();
			ExchangeContent?.CreateDefault();
			ContentUpdated?.Invoke("ExchangeContent");
		}

		public static void ResetCommunity()
		{
			CommunityContent?.Blocks?.Clear();
			CommunityContent?.CreateDefault(currentCulture?.TwoLetterISOLanguageName);
			ContentUpdated?.Invoke("CommunityContent");
		}

		public static void ResetSignals()
		{
			SignalsContent?.Blocks?.Clear();
			SignalsContent?.CreateDefault(currentCulture?.TwoLetterISOLanguageName);
			ContentUpdated?.Invoke("SignalsContent");
		}

		public static void ResetFooter()
		{
			FooterContent?.FooterButtons?.Clear();
			FooterContent?.CreateDefault(currentCulture?.TwoLetterISOLanguageName);
			ContentUpdated?.Invoke("FooterContent");
		}

		/// <summary>
		/// Banners, like exchanges and referral programs, reset without a language argument.
		/// </summary>
		public static void ResetBanners()
		{
			BannerContent?.Banner?.Clear();
			BannerContent?.CreateDefault();
			ContentUpdated?.Invoke("BannerContent");
		}

		/// <summary>
		/// Same in-place reset as courses, community, signals and footer, passing the current
		/// language when one is known.
		/// </summary>
		public static void ResetBooks()
		{
			BooksContent?.Books?.Clear();
			BooksContent?.CreateDefault(currentCulture?.TwoLetterISOLanguageName);
			ContentUpdated?.Invoke("BooksContent");
		}

		/// <summary>
		/// Shared by ConnectHub and the Closed handler. It is true from a loop's first failed start
		/// until that loop sees a connected state.
		/// </summary>
		private static bool isReconnecting = false;

		/// <summary>
		/// Handler types for the events declared above. Each receives exactly the object its
		/// raising method passes, either the raw hub payload or the entity built from it.
		/// </summary>
		public delegate void ContentUpdatedHandler(string name);

		public delegate void CommunityContentUpdatedHandler(CommunityContentWrapper wrapper);

		public delegate void CourseContentRemovedHandler(ContentButton content);

		public delegate void SignalAddedHandler(RealTimeSignalEntity signal);

		public delegate void BookUpdatedHandler(Book book);

		public delegate void ReferralProgramUpdatedHandler(ReferralProgram program);

		public delegate void BookRemovedHandler(Book book);

		public delegate void FooterButtonRemovedHandler(FooterButton footer);

		public delegate void CommunityContentRemovedHandler(CommunityBlockContent content);

		public delegate void BannerRemovedHandler(Banner banner);

		public delegate void BannerUpdatedHandler(Banner banner);

		public delegate void BroadcastStartedHandler(BroadcastBannerEntity signal);

		public delegate void CommunityBlockUpdatedHandler(CommunityBlock block);

		public delegate void SignalContentUpdatedHandler(ContentButton signal);

		public delegate void FooterButtonUpdatedHandler(FooterButton footer);

		public delegate void ReferralProgramRemovedHandler(ReferralProgram program);

		public delegate void ExchangeRemovedHandler(Exchange exchange);

		public delegate void CommunityBlockRemovedHandler(CommunityBlock block);

		/// <summary>
		/// Receives only the broadcast id string sent by the hub.
		/// </summary>
		public delegate void BroadcastEndedHandler(string broadcastId);

		public delegate void SignalContentRemovedHandler(ContentButton signal);

		public delegate void ExchangeUpdatedHandler(Exchange exchange);

		public delegate void CourseContentUpdatedHandler(ContentButton content);
	}
}
