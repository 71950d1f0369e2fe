/*
 * Coordinates update checks across several candidate feed URLs and defers installation until the
 * application exits. CheckUpdate works in the background: it probes all URLs in parallel with a
 * per-URL timeout, takes the first that answers, and hands that URL, or a downloaded local copy of
 * its XML, to the updater on the main thread. The updater's result returns through
 * OnUpdateCheckDone, which stores it and raises UpdateInfoReceived. StartUpdateAsync only sets a
 * flag and asks the application to exit; the download itself runs in the ApplicationExit handler.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace EvtaTia.Updater
{
	/// <summary>
	/// Updates service.
	/// </summary>
	public sealed class UpdateService : IUpdateService, IDisposable
    {
        #region PRIVATE
        /// <summary>
        /// Created in the constructor as an AutoUpdaterAdapter and disposed together with this
        /// service.
        /// </summary>
        private readonly IUpdater m_Updater;
        private readonly string[] m_sUpdaterUrls;
		private readonly string m_sUpdaterUrlLogin;
		private readonly string m_sUpdaterUrlPassword;
        private readonly TimeSpan m_CheckUrlTimeout;
        private readonly IApplicationFlowController m_AppFlowController;
        /// <summary>
        /// Set by StartUpdateAsync and never cleared; read by the exit handler to decide whether to
        /// download.
        /// </summary>
        private bool m_bUpdateOnExit = false;
        #endregion
        #region LOG
        public delegate void Log_Dlg(object sender, string message);
        public Log_Dlg Log;
        #endregion
        #region CONSTRUCTOR
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="app_version">Application version to compare.</param>
        /// <param name="updater_urls"><see cref="IUpdater"/> urls.</param>
        public UpdateService(
            System.Version app_version,
            string[] updater_urls,
            string updater_url_login,
            string updater_url_password,
            IApplicationFlowController app_flow_controller,
            int check_timeout,
            string log_path = null)
        {
            m_Updater = new AutoUpdaterAdapter(app_version, log_path);

            m_sUpdaterUrls = updater_urls;
            m_sUpdaterUrlLogin = updater_url_login;
            m_sUpdaterUrlPassword = updater_url_password;
            m_AppFlowController = app_flow_controller
                ?? throw new ArgumentNullException(nameof(app_flow_controller));
            // check_timeout is in milliseconds and applies to each URL probe separately, e.g. 5000
            // gives every URL five seconds.
            m_CheckUrlTimeout = TimeSpan.FromMilliseconds(check_timeout);

            // Set events.
            m_Updater.UpdateCheckDone += OnUpdateCheckDone;
            m_AppFlowController.ApplicationExit += OnApplicationExit;
        }
        #endregion
        #region HANDLERS
        /// <summary>
        /// Updater check results event handler.
        /// </summary>
        /// <param name="info"></param>
        private void OnUpdateCheckDone(UpdateInfo info)
        {
            var log_header = nameof(OnUpdateCheckDone);
            OnLog($"{log_header}: IsInfoAvaliable={info.IsInfoAvailable}; IsUpdateAvailable="
               + $"{info.IsUpdateAvailable}; IsMandatory={info.IsUpdateRequired}");
            // Info without IsInfoAvailable is only logged, so LastReceivedUpdateInfo keeps the
            // previous stored result.
            if (info.IsInfoAvailable)
            {
                LastReceivedUpdateInfo = info;
                UpdateInfoReceived?.Invoke(info);
            }
        }
        private void OnApplicationExit()
        {
            string log_header = "OnAppExit";
            // An exit without a prior StartUpdateAsync call does nothing here.
            if (m_bUpdateOnExit)
            {
                try
                {
                    OnLog($"{log_header}: downloading update");
                    // Both a false result and an exception are only logged, so a failed download
                    // doesn't stop the exit.
                    if (!m_Updater.DownloadUpdate())
                    {
                        OnLog($"{log_header}: failed to download update");
                    }
                }
                catch(Exception ex)
                {
                    OnLog($"{log_header}: {ex.Message}");
                }
            }
        }

        private void OnLog(string message)
        {
            Log?.Invoke(this, message);
        }
        #endregion
        #region IUpdateService
        /// <summary>
        /// Occurs when updater check results are available.
        /// </summary>
        public event Action<UpdateInfo> UpdateInfoReceived;
        /// <summary>
        /// Last received update info.
        /// </summary>
        public UpdateInfo LastReceivedUpdateInfo { get; private set; } = null;
        /// <summary>
        /// Checks for updates.
        /// </summary>
        public void CheckUpdate()
        {
            string log_header = nameof(CheckUpdate);
            OnLog(log_header);

            // The task is neither awaited nor stored, so CheckUpdate returns at once and results
            // arrive only through UpdateInfoReceived and the log.
            var task = Task.Run(async () =>
            {
                try
                {
                    var selected_url = await SelectUpdaterUrlAsync(log_header);
                    if (string.IsNullOrEmpty(selected_url))
                    {
                        OnLog($"{log_header}: No available updater urls");
                        return;
                    }

                    // Check update on UI thread.
                    m_AppFlowController.ExecuteInMainThread(() =>
                    {
                        try
                        {
                            // The ftp scheme is matched case-insensitively and gets the configured
                            // login and password; a temp file path or an http URL uses the plain
                            // overload.
                            if (selected_url.StartsWith("ftp://",
                                StringComparison.OrdinalIgnoreCase))
                            {
                                m_Updater.CheckUpdate(selected_url, true,
                                    m_sUpdaterUrlLogin, m_sUpdaterUrlPassword);
                            }
                            else
                            {
                                m_Updater.CheckUpdate(selected_url);
                            }
                        }
                        catch(Exception ex)
                        {
                            OnLog($"{log_header}: Error while checking update; {ex}");
                        }
                    });

                }
                catch (Exception ex)
                {
                    OnLog($"{log_header}: Unexpected error; {ex}");
                }
            });
        }
        /// <summary>
        /// Starts updates downloader application.
        /// </summary>
        /// <param name="cancellationToken">Cancel token.</param>
        public Task StartUpdateAsync(CancellationToken cancellationToken)
        {
            string log_header = "StartUpdate";
            // Set flag.
            m_bUpdateOnExit = true;
            OnLog($"{log_header}: waiting for application exit");
            // No download happens here; it is triggered when the controller raises
            // ApplicationExit.
            return m_AppFlowController.ExitApplicationAsync(cancellationToken);
        }
        /// <summary>
        /// Checks provided urls for updates in parallel and selects only one url
        /// to use actually.
        /// </summary>
        /// <param name="log_header"></param>
        /// <returns>Full url of updater file.</returns>
        private async Task<string> SelectUpdaterUrlAsync(string log_header)
        {
            // A null or empty list returns null, which CheckUpdate logs as no available URLs.
            if (m_sUpdaterUrls == null || m_sUpdaterUrls.Length == 0)
            {
                OnLog($"{log_header}: Updater urls list is empty");
                return null;
            }

            OnLog($"{log_header}: Checking updater urls in parallel");

            using (var global_cts = new CancellationTokenSource())
            {
                // All probes start at once and share global_cts, so one cancel stops the rest;
                // index is each URL's position and appears only in log messages.
                var tasks = m_sUpdaterUrls
                    .Select((url, index) => TryDownloadUpdaterXmlAsync(url, index,
                    log_header, global_cts.Token)).ToList();

                while (tasks.Count > 0)
                {
                    // WhenAny returns the first task to finish in any state; removing it keeps the
                    // loop from waiting on it again, and the loop ends once every probe has
                    // finished without success.
                    var completed = await Task.WhenAny(tasks);
                    tasks.Remove(completed);

                    UpdaterUrlCheckResult result = null;
                    try
                    {
                        // Awaiting the finished task surfaces its result or exception; the probe
                        // already turns most failures into null, so these catches only cover what
                        // escapes it.
                        result = await completed;
                    }
                    catch (OperationCanceledException)
                    {
                        // Task cancelled - it's ok, not to log.
                    }
                    catch (Exception ex)
                    {
                        OnLog($"{log_header}: Url check task failed; {ex}");
                    }

                    // The first non-null result wins regardless of list order: if URL N2 answers
                    // before N0, N2 is used.
                    if (result != null)
                    {
                        OnLog($"{log_header}: N{result.Index} url selected");
                        // Still-running probes observe this through their linked tokens and stop.
                        global_cts.Cancel();
                        // Other checks may still save their file: the files of the ones not selected are removed.
                        foreach (var other in tasks)
                        {
                            // Losing probes may still write a temp file after cancellation, so
                            // these continuations delete it; they aren't awaited.
                            _ = other.ContinueWith(t =>
                            {
                                if (t.Result?.LocalXmlPath != null)
                                {
                                    File.Delete(t.Result.LocalXmlPath);
                                }
                            });
                        }
                        // An HTTP winner yields its local temp XML path; an FTP winner has none,
                        // so the original URL is returned and the updater reads it with the
                        // credentials.
                        return result.LocalXmlPath ?? result.OriginalUrl;
                    }
                    // Otherwise - check next.
                    result = null;
                }
            }

            // Reached only when every probe finished without a usable result.
            return null;
        }
        private async Task<UpdaterUrlCheckResult> TryDownloadUpdaterXmlAsync(
            string url,
            int index,
            string log_header,
            CancellationToken global_token)
        {
            try
            {
                // Timeout CTS.
                using (var timeout_cts = new CancellationTokenSource(m_CheckUrlTimeout))
                {
                    // Combined CTS.
                    using (var linked_cts = CancellationTokenSource.CreateLinkedTokenSource(global_token, timeout_cts.Token))
                    {
                        // This token fires on either the global cancel after another URL wins or
                        // this probe's own timeout.
                        var token = linked_cts.Token;

                        OnLog($"{log_header}: N{index} checking url");
                        if (url.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase))
                        {
                            // HttpClient reads no FTP: the file is looked up with the login and password,
                            // and the updater reads it from the url itself.
                            var request = WebRequest.Create(url);
                            // GetFileSize only confirms the file exists and is reachable with
                            // these credentials; no content is downloaded.
                            request.Method = WebRequestMethods.Ftp.GetFileSize;
                            request.Credentials = new NetworkCredential(m_sUpdaterUrlLogin, m_sUpdaterUrlPassword);
                            // Registering Abort ties the FTP request to the token; an abort
                            // surfaces as an exception handled by the general catch below.
                            using (token.Register(request.Abort))
                            using (await request.GetResponseAsync())
                            {
                                return new UpdaterUrlCheckResult() { Index = index, OriginalUrl = url };
                            }
                        }
                        using (var response = await m_HttpClient.GetAsync(url,
                            cancellationToken: token))
                        {
                            // Only 200 counts; any other status, including other 2xx codes,
                            // rejects the URL.
                            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                            {
                                OnLog($"{log_header}: N{index} url status is {response.StatusCode}");
                                return null;
                            }

                            OnLog($"{log_header}: N{index} url status is {response.StatusCode}");

                            // Unique name - so local files don't conflict.
                            string temp_file_path = Path.Combine(
                                Path.GetTempPath(),
                                $"{Guid.NewGuid():N}.xml");

                            // A new GUID name for each probe keeps parallel probes from writing to
                            // the same file.
                            try
                            {
                                // Force waiting for full content (or error to occur);
                                // in case if exception occurs while writing to temp - remove file.
                                var content = await response.Content.ReadAsStringAsync();

                                // Checked after reading so a probe cancelled or timed out during
                                // the download writes no file at all.
                                token.ThrowIfCancellationRequested();

                                // Overwrite if exists.
                                using (var writer = new StreamWriter(temp_file_path))
                                {
                                    await writer.WriteAsync(content);
                                    await writer.FlushAsync();
                                }
                                return new UpdaterUrlCheckResult()
                                {
                                    Index = index,
                                    OriginalUrl = url,
                                    LocalXmlPath = temp_file_path,
                                };
                            }
                            catch
                            {
                                // Any failure, cancellation included, removes a partly written
                                // file and rethrows, so the outer handlers turn it into a null
                                // result.
                                try
                                {
                                    if (File.Exists(temp_file_path))
                                    {
                                        File.Delete(temp_file_path);
                                    }
                                }
                                catch { }
                                // An error occurred while saving XML file => indicate to ignore url.
                                throw;
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Covers both the per-URL timeout and cancellation after another URL was chosen.
                OnLog($"{log_header}: N{index} url check cancelled");
                return null;
            }
            catch (Exception ex)
            {
                OnLog($"{log_header}: Error while checking N{index} url; {ex}");
                return null;
            }
        }
        #endregion
        #region PRIVATE - TASKS
        /// <summary>
        /// One HttpClient instance is reused by all parallel probes and across repeated checks.
        /// </summary>
        private readonly HttpClient m_HttpClient = new HttpClient();
        #endregion
        #region IDisposable
        /// <summary>
        /// Both events are unsubscribed before the adapter is disposed, so no later callback
        /// reaches this service; a background check still running then gets ObjectDisposedException
        /// from the adapter, which its catch logs.
        /// </summary>
        public void Dispose()
        {
            m_AppFlowController.ApplicationExit -= OnApplicationExit;
            m_Updater.UpdateCheckDone -= OnUpdateCheckDone;
            m_Updater.Dispose();
        }
        #endregion
    }
}
