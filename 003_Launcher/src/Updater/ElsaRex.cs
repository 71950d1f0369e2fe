/*
 * Selects a reachable update source, hands it to an updater and downloads the update when the
 * application exits, alongside small helpers for brushes, gzip-and-Base64 strings, SHA-1 hex
 * digests, date formatting and opening URIs. UpdateService.CheckUpdate probes the configured URLs
 * in order, records the first answering host as the gateway, saves the fetched body to a temporary
 * XML file and passes that to the updater. Results return through UpdateCheckDone into
 * LastReceivedUpdateInfo and UpdateInfoReceived. StartUpdate only sets a pending flag and requests
 * exit, and the download runs from OnApplicationExit. The helpers keep no state apart from the
 * hyperlink callback field.
 */
namespace Launcher.Updater {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    public sealed class UpdateService : IUpdateService, IDisposable {
        private readonly IUpdater _updater;
        private readonly string[] _updaterUrls;
        private readonly string _updaterUrlLogin;
        private readonly string _updaterUrlPassword;
        private readonly IApplicationFlowController _appFlowController;
        private readonly Action<Action> _executeInMainThread;
        private readonly Action _exitApplication;
        /// <summary>
        /// Scheme and host of the first URL that answered OK over http(s), or null until such a
        /// probe succeeds.
        /// </summary>
        private string _gateway;
        /// <summary>
        /// Set by StartUpdate and read on exit; while false, OnApplicationExit does nothing.
        /// </summary>
        private bool _updatePending;
        /// <summary>
        /// Public field that receives every log line; when null, WriteLog drops messages.
        /// </summary>
        public UpdateService.Log_Dlg Log;
        private Action<UpdateInfo> _updateInfoReceived;

        public event UpdateService.GatewaySelectedHandler OnGatewaySelected;

        /// <summary>
        /// The throw expression runs before the chained constructor, so a null controller fails
        /// with ArgumentNullException before ExitApplication is read from it. The instance then
        /// also listens for the WPF Exit event.
        /// </summary>
        public UpdateService(Version app_version, string[] updater_urls, string updater_url_login, string updater_url_password, IApplicationFlowController app_flow_controller)
            : this(app_version, updater_urls, updater_url_login, updater_url_password, (app_flow_controller ?? throw new ArgumentNullException("app_flow_controller")).ExecuteInMainThread, app_flow_controller.ExitApplication) {
            this._appFlowController = app_flow_controller;
            this._appFlowController.Application.Exit += new ExitEventHandler(this.OnApplicationExit);
        }

        /// <summary>
        /// The same service without a WPF Application (tests on Linux): main-thread work and the exit
        /// request go through the given delegates, and the caller reports the exit with OnApplicationExit().
        /// </summary>
        internal UpdateService(Version app_version, string[] updater_urls, string updater_url_login, string updater_url_password, Action<Action> execute_in_main_thread, Action exit_application) {
            // The updater is created here and owned by this service, which disposes it in Dispose.
            this._updater = (IUpdater)new AutoUpdaterAdapter(app_version, false, UpdateOwner.Launcher);
            this._updaterUrls = updater_urls;
            this._updaterUrlLogin = updater_url_login;
            this._updaterUrlPassword = updater_url_password;
            this._executeInMainThread = execute_in_main_thread;
            this._exitApplication = exit_application;
            this._updater.UpdateCheckDone += new Action<UpdateInfo>(this.OnUpdateCheckDone);
        }

        /// <summary>
        /// Info without IsUpdateInfoAvailable is logged only, leaving LastReceivedUpdateInfo and
        /// the subscribers untouched. Copying the delegate to a local keeps a concurrent
        /// unsubscribe from nulling it between the check and the call.
        /// </summary>
        private void OnUpdateCheckDone(UpdateInfo info) {
            string s = "OnUpdateCheckDone";
            this.WriteLog(string.Format("{0}: IsInfoAvaliable={1}; IsUpdateAvailable={2}; IsMandatory={3}", (object)s, (object)info.IsUpdateInfoAvailable, (object)info.IsUpdateAvailable, (object)info.IsUpdateRequired));
            if (!info.IsUpdateInfoAvailable)
                return;
            this.LastReceivedUpdateInfo = info;
            Action<UpdateInfo> infoReceived = this._updateInfoReceived;
            if (infoReceived == null)
                return;
            infoReceived(info);
        }

        public void OnApplicationExit(object sender, ExitEventArgs e) {
            this.OnApplicationExit();
        }

        /// <summary>
        /// Catches every exception so that a failed download cannot disturb shutdown. A false
        /// return from DownloadUpdate is logged the same way as a throw.
        /// </summary>
        internal void OnApplicationExit() {
            string s = "OnAppExit";
            if (!this._updatePending)
                return;
            try {
                this.WriteLog(s + ": downloading update");
                if (this._updater.DownloadUpdate())
                    return;
                this.WriteLog(s + ": failed to download update");
            } catch (Exception ex) {
                this.WriteLog(s + ": " + ex.Message);
            }
        }

        private void WriteLog(string message) {
            UpdateService.Log_Dlg log = this.Log;
            if (log == null)
                return;
            log((object)this, message);
        }

        public event Action<UpdateInfo> UpdateInfoReceived {
            // Lock-free subscribe: combine with the value just read, then swap it in only if the
            // field still holds that value, otherwise retry with the newer one. The same loop is
            // used for remove.
            add {
                Action<UpdateInfo> action1 = this._updateInfoReceived;
                while (true) {
                    Action<UpdateInfo> action2 = action1;
                    Action<UpdateInfo> source = (Action<UpdateInfo>)Delegate.Combine((Delegate)action2, (Delegate)value);
                    action1 = Interlocked.CompareExchange<Action<UpdateInfo>>(ref this._updateInfoReceived, source, action2);
                    if (action1 != action2)
                        continue;
                    break;
                }
            }
            remove {
                Action<UpdateInfo> action1 = this._updateInfoReceived;
                while (true) {
                    Action<UpdateInfo> action2 = action1;
                    Action<UpdateInfo> source = (Action<UpdateInfo>)Delegate.Remove((Delegate)action2, (Delegate)value);
                    action1 = Interlocked.CompareExchange<Action<UpdateInfo>>(ref this._updateInfoReceived, source, action2);
                    if (action1 != action2)
                        continue;
                    break;
                }
            }
        }

        public UpdateInfo LastReceivedUpdateInfo { get; private set; }

        /// <summary>
        /// Hops to the main thread first, then runs the probing on a thread-pool task, so the
        /// gateway event and the updater call happen off the main thread.
        /// </summary>
        public void CheckUpdate() {
            string l_h = "CheckUpdate";
            this.WriteLog(l_h);
            this._executeInMainThread((Action)(() => {
                Func<Task> action = (Func<Task>)(async () => {
                    this.WriteLog(l_h + ": Selecting default url");
                    // Fallback when no URL returns OK is the last entry. An empty array makes this
                    // index -1, and the resulting exception reaches the fault logger below.
                    string defURL = this._updaterUrls[this._updaterUrls.Length - 1];
                    for (int range = 0; range < this._updaterUrls.Length; ++range) {
                        string url = this._updaterUrls[range];
                        try {
                            // Each probe gets its own 3000 ms budget, so N dead URLs cost up to N
                            // times three seconds. A timeout surfaces as an exception, is logged,
                            // and the loop moves on.
                            using (CancellationTokenSource cts = new CancellationTokenSource(3000)) {
                                using HttpResponseMessage httpResponseMessage = await s_httpClient.GetAsync(url, cts.Token);
                                if (httpResponseMessage.StatusCode == HttpStatusCode.OK) {
                                    this.WriteLog(string.Format("{0}: N{1} url status is {2} - select", (object)l_h, (object)range, (object)httpResponseMessage.StatusCode));
                                    defURL = url;
                                    if (defURL.StartsWith("http")) {
                                        Uri uri = new Uri(defURL);
                                        string schemaAndHost = uri.Scheme + Uri.SchemeDelimiter + uri.Host;
                                        this._gateway = schemaAndHost;
                                        UpdateService.GatewaySelectedHandler gatewaySelected = this.OnGatewaySelected;
                                        if (gatewaySelected != null)
                                            gatewaySelected(this._gateway);
                                    }
                                    string str = (string)null;
                                    bool failed = false;
                                    try {
                                        // GetTempFileName creates an empty .tmp file. It is
                                        // deleted and the name reused with an .xml extension, so
                                        // the body lands in a fresh file.
                                        str = Path.GetTempFileName();
                                        File.Delete(str);
                                        str = Path.ChangeExtension(str, "xml");
                                        using (StreamWriter sw = new StreamWriter(str)) {
                                            await sw.WriteAsync(await httpResponseMessage.Content.ReadAsStringAsync());
                                            await sw.FlushAsync();
                                            // The switch to the local path happens only after a
                                            // full write and flush. If writing throws, defURL
                                            // stays the web URL and the partial file is removed
                                            // below.
                                            defURL = str;
                                        }
                                    } catch {
                                        failed = true;
                                    }
                                    try {
                                        if (failed && File.Exists(str))
                                            File.Delete(str);
                                    } catch {
                                    }
                                    // The first OK response ends the search even when saving its
                                    // body failed.
                                    break;
                                } else {
                                    this.WriteLog(string.Format("{0}: N{1} url status is {2}", (object)l_h, (object)range, (object)httpResponseMessage.StatusCode));
                                }
                            }
                        } catch (Exception ex) {
                            this.WriteLog(string.Format("{0}: Error while checking N{1} url; {2}", (object)l_h, (object)range, (object)ex));
                        }
                    }
                    if (defURL.StartsWith("ftp://"))
                        this._updater.CheckUpdate(defURL, UpdateOwner.Launcher, true, this._updaterUrlLogin, this._updaterUrlPassword);
                    else
                        this._updater.CheckUpdate(defURL, UpdateOwner.Launcher, false, (string)null, (string)null);
                });
                // The work runs on a thread-pool task (Delegate.BeginInvoke throws on .NET). Anything
                // it throws is logged, not lost.
                Task.Run(action).ContinueWith(t => this.WriteLog(t.Exception.ToString()), TaskContinuationOptions.OnlyOnFaulted);
            }));
        }

        /// <summary>
        /// Returns false and may yield null until a successful http(s) probe has set the gateway.
        /// </summary>
        public bool GetGateWay(out string gw) {
            gw = this._gateway;
            return !string.IsNullOrEmpty(this._gateway);
        }

        /// <summary>
        /// The flag must be set before requesting exit, because the exit path is what reads it and
        /// starts the download.
        /// </summary>
        public void StartUpdate() {
            string a = "StartUpdate";
            this._updatePending = true;
            this.WriteLog(a + ": waiting for application exit");
            this._exitApplication();
        }

        public void Dispose() {
            // A new delegate over the same method and target compares equal, so this removes the
            // handler added in the constructor.
            this._updater.UpdateCheckDone -= new Action<UpdateInfo>(this.OnUpdateCheckDone);
            this._updater.Dispose();
        }

        public delegate void Log_Dlg(object sender, string message);

        public delegate void GatewaySelectedHandler(string gw);

        /// <summary>
        /// One client is shared by all instances; each request has its own per-call cancellation
        /// timeout.
        /// </summary>
        private static HttpClient s_httpClient = new HttpClient();
    }
}

namespace Launcher.Service {
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Media;

    public static class ColorExtensions {
        /// <summary>
        /// The result depends only on hex and the opacity, not on the brush the method is called
        /// on. On a little-endian machine, bytes[0] is the lowest byte, so 0xFF8000 gives R=255,
        /// G=128, B=0. The top byte is ignored, and an opacity outside 0–255 is truncated by the
        /// byte cast. The frozen copy can be shared across threads.
        /// </summary>
        public static SolidColorBrush FromHex(this SolidColorBrush brush, int hex, int hex_opacity = 255) {
            byte[] bytes = BitConverter.GetBytes(hex);
            return (SolidColorBrush)new SolidColorBrush(Color.FromArgb((byte)hex_opacity, bytes[2], bytes[1], bytes[0])).GetCurrentValueAsFrozen();
        }
    }

    public class CompressHelper {
        /// <summary>
        /// Text is encoded as UTF-16LE, gzipped, then Base64-encoded; Decompress reverses exactly
        /// these steps.
        /// </summary>
        public static string Compress(string s) {
            using (MemoryStream memoryStream1 = new MemoryStream(Encoding.Unicode.GetBytes(s))) {
                using (MemoryStream memoryStream2 = new MemoryStream()) {
                    // The gzip stream must be disposed before ToArray so its final block and
                    // footer are written into memoryStream2.
                    using (GZipStream gzipStream = new GZipStream((Stream)memoryStream2, CompressionMode.Compress)) {
                        memoryStream1.CopyTo((Stream)gzipStream);
                    }
                    return Convert.ToBase64String(memoryStream2.ToArray());
                }
            }
        }

        /// <summary>
        /// Input must be Base64 of gzip data over UTF-16LE text. Bad Base64 or a corrupt stream
        /// throws instead of returning partial text.
        /// </summary>
        public static string Decompress(string s) {
            using (MemoryStream memoryStream1 = new MemoryStream(Convert.FromBase64String(s))) {
                using (MemoryStream memoryStream2 = new MemoryStream()) {
                    using (GZipStream gzipStream = new GZipStream((Stream)memoryStream1, CompressionMode.Decompress)) {
                        gzipStream.CopyTo((Stream)memoryStream2);
                        return Encoding.Unicode.GetString(memoryStream2.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes, unlike Compress, which uses UTF-16. Produces 40 uppercase hex
        /// characters, two per byte of the 20-byte digest.
        /// </summary>
        public static string GetSha1(string data) {
            using (SHA1Managed shA1Managed = new SHA1Managed()) {
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                byte[] hash = shA1Managed.ComputeHash(bytes);
                StringBuilder stringBuilder = new StringBuilder(2 * hash.Length);
                foreach (byte num in hash)
                    stringBuilder.AppendFormat("{0:X2}", (object)num);
                return stringBuilder.ToString();
            }
        }
    }
}

namespace Launcher.Service {
    using System;
    using System.Globalization;

    public static class DateTimeExtensions {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Uses the invariant culture's general date and time pattern, so the output does not
        /// depend on the user's locale.
        /// </summary>
        public static string ToStringIv(this DateTime value) {
            return value.ToString((IFormatProvider)CultureInfo.InvariantCulture);
        }

        public static string ToFullTimeStringRu(this DateTime value) {
            // These "Ru" helpers use fixed custom patterns but still format with the current
            // culture, whose time separator replaces each ':'.
            return value.ToString("HH:mm:ss.fff");
        }

        public static string ToLongTimeStringRu(this DateTime value) {
            return value.ToString("HH:mm:ss");
        }

        public static string ToShortTimeStringRu(this DateTime value) {
            return value.ToString("HH:mm");
        }

        public static string ToShortDateStringRu(this DateTime value) {
            return value.ToString("dd.MM.yyyy");
        }

        public static string ToStringRu(this DateTime value) {
            return value.ToString("dd.MM.yyyy HH:mm:ss");
        }

        /// <summary>
        /// The subtraction ignores DateTime.Kind, so the count is since the Unix epoch only when
        /// value holds UTC. The cast truncates fractional milliseconds toward zero.
        /// </summary>
        public static long ToUnixMilliseconds(this DateTime value) {
            return (long)(value - DateTimeExtensions.UnixEpoch).TotalMilliseconds;
        }
    }
}

namespace Launcher.Service {
    using System;
    using System.Diagnostics;

    public static class HyperlinkHelper {
        /// <summary>
        /// Optional hook told about each URI just before it is opened.
        /// </summary>
        public static Action<string> StartingUriProccess;

        /// <summary>
        /// All of the work runs on a thread-pool task and every exception is swallowed. If the hook
        /// throws, the process is not started. The caller never learns whether the URI opened.
        /// </summary>
        public static void StartUriProccess(string uri_string) {
            Action dlg = (Action)(() => {
                Action<string> uriProccess = HyperlinkHelper.StartingUriProccess;
                if (uriProccess != null)
                    uriProccess(uri_string);
                // Shell execute lets the operating system pick the handler for the URI or file
                // path.
                Process.Start(new ProcessStartInfo() {
                    FileName = uri_string,
                    UseShellExecute = true
                });
            });
            System.Threading.Tasks.Task.Run(() => {
                try {
                    dlg();
                } catch (Exception) {
                }
            });
        }

        /// <summary>
        /// A null Uri is passed on as a null string rather than rejected.
        /// </summary>
        public static void StartUriProccess(Uri uri) {
            HyperlinkHelper.StartUriProccess(uri != null ? uri.ToString() : (string)null);
        }
    }
}
