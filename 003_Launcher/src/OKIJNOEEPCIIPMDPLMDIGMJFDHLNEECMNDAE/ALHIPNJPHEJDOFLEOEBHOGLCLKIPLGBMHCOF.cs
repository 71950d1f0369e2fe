/*
 * Downloads files that registered providers request into a Downloads folder under the current
 * directory, one at a time. The constructor stores itself as the shared instance, makes sure the
 * folder exists and subscribes to gateway selection. Providers register through the static method,
 * which hands them that instance and a request callback, so construction must come first. Each
 * callback call queues the request with its provider. The first gateway selection starts a loop
 * that downloads each queued request from the gateway into a temp file, moves it to a free name
 * and reports start, progress, result or failure back to the provider.
 */
using Launcher;
using Launcher.Properties;
using Launcher.Service;
using Launcher.Service.Log;
using Launcher.Updater;
using OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE
{
    internal class ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Holds the most recently constructed instance. The static registration method hands this
        /// reference to each provider, so providers registered before any instance exists receive
        /// null.
        /// </summary>
        public static ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF IILJBDIPCGLEHIEPOAPAKKJECDLHHOLBLGLI;
        private IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH services;
        private ILog log;
        private string gatewayUrl;
        #endregion

        #region Props
        /// <summary>
        /// Both collections are static and shared by all instances. Each queue entry pairs a
        /// request with the provider that raised it, so progress and results go back to that
        /// provider.
        /// </summary>
        private static Queue<(JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD, IDownloadRequest)> requestQueue = new Queue<(JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD, IDownloadRequest)>();
        private static List<JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD> providers = new List<JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD>();
        public readonly string JAPJDEEPBKDKIHOLCFHGKMMMOABLPDCANDCG;
        private bool isFilesAvailable;
        public bool IsFilesAvailable {
            get {
                return isFilesAvailable;
            }
            set {
                isFilesAvailable = value;
                NotifyPropertyChanged(nameof(IsFilesAvailable));
            }
        }
        public static readonly string EDMKCMBNNNMBLFNHCCJNIFFMJBGBNADCOHMK = "Downloads";
        /// <summary>
        /// Read once when the type is initialised, so a later change of the process working
        /// directory does not move the downloads folder.
        /// </summary>
        public static readonly string OAILEMNBJMMANCPBFPFCHOBLOEMFADHKPNHA = Environment.CurrentDirectory;
        #endregion

        #region Construct
        public ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF(IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH a) {
            IILJBDIPCGLEHIEPOAPAKKJECDLHHOLBLGLI = this;
            services = a;
            log = a._errorHelper.InvokeLog("Downloader");
            a._updateService.OnGatewaySelected += new UpdateService.GatewaySelectedHandler(OnGatewaySelected);
            JAPJDEEPBKDKIHOLCFHGKMMMOABLPDCANDCG = Path.Combine(OAILEMNBJMMANCPBFPFCHOBLOEMFADHKPNHA, EDMKCMBNNNMBLFNHCCJNIFFMJBGBNADCOHMK);
            if(!Directory.Exists(JAPJDEEPBKDKIHOLCFHGKMMMOABLPDCANDCG)) {
                Directory.CreateDirectory(JAPJDEEPBKDKIHOLCFHGKMMMOABLPDCANDCG);
            }
            // Looks only for .exe files at the top level of the folder, and only at construction;
            // finished downloads do not update this flag here.
            IsFilesAvailable = Directory.GetFiles(JAPJDEEPBKDKIHOLCFHGKMMMOABLPDCANDCG, "*.exe").Length > 0;
        }

        private bool HasGateway() => !string.IsNullOrEmpty(gatewayUrl);
        /// <summary>
        /// Selecting an empty gateway stops the loop at its next check, and a later non-empty
        /// selection starts a new one.
        /// </summary>
        private void OnGatewaySelected(string a) {
            // A later selection (another update check) only changes the gateway; the loop already runs.
            bool isRunning = HasGateway();
            gatewayUrl = a;
            if(!isRunning) {
                ProcessQueue();
            }
        }
        /// <summary>
        /// A provider with no ID gets a new GUID string, because queued requests are matched back
        /// to providers by that ID.
        /// </summary>
        public static void KFCPODLOFPAOEKKCOAABJAJBHCCHOIDPMCKF(JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD a) {
            if(a.BPEPJPDBOFOEICAKEDOMOLNHJIAJLCKACAOA() == null) {
                a.CNJBDHAOMMJDMLJCNNLNKJOJBLFEDAAFKENK(Guid.NewGuid().ToString());
            }
            a.Downloader = IILJBDIPCGLEHIEPOAPAKKJECDLHHOLBLGLI;
            a.PDAMECBEHKJHCNDPDIKFGNFJFGEJAOPMDLHH(true);
            #region GetRequest From Provider

            a.GHGLMEFGIBFADMFCEKMAIFCMIKCHILFOLMJD(OnProviderRequest);
            #endregion
            providers.Add(a);
        }
        private static void OnProviderRequest(string a, IDownloadRequest c) {
            string ID = a;
            // Matches the first registered provider whose ID equals the one passed in. With
            // duplicate IDs, the earliest registration receives every request.
            JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD provider = providers.Find(x => x.BPEPJPDBOFOEICAKEDOMOLNHJIAJLCKACAOA() == ID);
            requestQueue.Enqueue((provider, c));
            provider.LGLHHHBPALGBMGDCCIEBAOCKNGIFHHKMMENJ();
        }
        /// <summary>
        /// This loop runs for as long as a gateway is set and takes one request every 500 ms, so
        /// downloads never overlap. Only the first gateway selection starts it.
        /// </summary>
        private async void ProcessQueue() {
            while (HasGateway()) {
                await Task.Delay(500);
                if(requestQueue.Count > 0) {
                    var y = requestQueue.Dequeue();
                    JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD provider = y.Item1;
                    using var d = new WebClient();
                    // Forwards the bytes received and the percentage that WebClient reports to the
                    // provider on each progress event.
                    d.DownloadProgressChanged += (object sender, DownloadProgressChangedEventArgs args) => {
                        provider.AKPJLNOLACKEPILOMLHLJJPIJJDPIFGADBDD(args.BytesReceived, args.ProgressPercentage);
                    };
                    // The request's NotifiToTray (When a tray notification is shown) is honoured for Never.
                    if(y.Item2.NotifiToTray != NotifyTrayType.Never) {
                        d.DownloadDataCompleted += OnDownloadCompleted;
                    }
                    try {
                        // Called before the transfer starts. The catch below covers both the
                        // download and the save-path checks, so a rejected path also reaches the
                        // failure call, and the loop goes on with the next request.
                        provider.PEBCDKNGJEDPBHKLDGEEAAAJMMHFDJDEHHLL();
                        string url = await DownloadFileAsync(d, y.Item2);
                        // A DownloadDataCompleted handler is attached above unless the request says
                        // Never, so every other finished transfer posts a tray notice through it.
                        d.CancelAsync();
                        d.Dispose();
                        // Receives the final path from DownloadFileAsync, which may carry a " (n)"
                        // suffix rather than the requested name.
                        provider.HLLNBOEKLHFNIECIINBNOMKJCDLNBNMEFKOA(url);
                    }
                    catch(Exception ex) {
                        provider.HOMNEIAOMIGACGBJEGMJNPOHMJEACKBPMJOO();
                        LogError(ex.ToString());
                    }
                }
            }
        }

        private async Task<string> DownloadFileAsync(WebClient a, IDownloadRequest c) {
            // Example: a SavePath of "\tools\a.exe" becomes "tools/a.exe", so Path.Combine treats
            // it as relative and keeps the downloads root.
            string relativePath = c.SavePath.Replace('\\', '/');
            if(relativePath.StartsWith("/")) {
                relativePath = relativePath.Remove(0, 1);
            }
            // Plain concatenation with no separator added, so the gateway and the request URL must
            // together form a valid address.
            string downloadUrl = gatewayUrl + c.Url;
            string downloadsRoot = Path.GetFullPath(Path.Combine(OAILEMNBJMMANCPBFPFCHOBLOEMFADHKPNHA, EDMKCMBNNNMBLFNHCCJNIFFMJBGBNADCOHMK))
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string targetPath = Path.GetFullPath(Path.Combine(downloadsRoot, relativePath));
            // The full path is compared with the root plus a separator. A path such as "..\x.exe"
            // that resolves outside the folder, or one naming the root itself, throws before
            // anything is written.
            if(!targetPath.StartsWith(downloadsRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) {
                throw new InvalidOperationException("Save path must be inside the downloads folder: " + c.SavePath);
            }
            string targetDirectory = Path.GetDirectoryName(targetPath);
            string tempPath = Path.Combine(targetDirectory, Guid.NewGuid().ToString() + ".download");
            if(!Directory.Exists(targetDirectory)) {
                // A new directory has its Hidden attribute cleared; an existing one has all its
                // attributes reset to Normal.
                Directory.CreateDirectory(targetDirectory).Attributes &= ~FileAttributes.Hidden;
            }
            else {
                DirectoryInfo directoryInfo = new DirectoryInfo(targetDirectory);
                directoryInfo.Attributes = FileAttributes.Normal;
            }
            long initialLength = 0;
            // The temp file is created before the request starts. If the download throws, the
            // empty temp file stays behind, closed.
            using var tempStream = File.Create(tempPath);
            tempStream.SetLength(initialLength);
            // The whole response is held in memory as a byte array before being written to the
            // temp file.
            var data = await a.DownloadDataTaskAsync(new Uri(downloadUrl));
            using(var b = tempStream) {
                b.Seek(0, SeekOrigin.Begin);
                b.SetLength(0);
                await b.WriteAsync(data, 0, data.Length);
            }

            string fileName = Path.GetFileNameWithoutExtension(targetPath);
            string extension = Path.GetExtension(targetPath);

            bool moved = false;
            int counter = 1;
            // The file is never overwritten. If "a.exe" exists, the next free name is used, such
            // as "a (1).exe" and then "a (2).exe". A move lost to a race for the name tries the
            // next counter; any other failed move ends the download with its exception.
            while(!moved) {
                string candidateName = fileName;
                // targetPath still holds the requested path here, so the counter suffix is used
                // only when the requested name is taken; otherwise the first attempt uses the
                // plain name.
                if(File.Exists(targetPath)) {
                    candidateName = fileName
                        + string.Format(" ({0})", counter);
                }
                string candidatePath = Path.Combine(targetDirectory, candidateName + extension);

                if(File.Exists(candidatePath)) {
                    counter++;
                }
                else {
                    try {
                        File.Move(tempPath, candidatePath);
                        moved = true;
                        targetPath = candidatePath;
                    }
                    catch(Exception) when(File.Exists(candidatePath)) {
                        counter++;
                    }
                }
            }
            // The path of the file actually written, after any renaming.
            return targetPath;
        }


        #endregion
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods
        protected void NotifyPropertyChanged(string a) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a));
        }
        private void LogInfo(string a) => log?.DebugPrint("[INFO] " + a);
        private void LogError(string a) => log?.DebugPrint("[ERROR] " + a);
        #endregion

        private void OnDownloadCompleted(object sender, DownloadDataCompletedEventArgs e) {
            // Posts the notice to the tray notifier's synchronization context, so it runs there
            // rather than on the thread that raised the event, and points it at the downloads
            // folder.
            TrayNotifier.Instance.SynchronizationContext.Post((state) => {
                TrayNotifier.Instance.ShowForVersionTab(Resources.lcl_txt_Menu_VersionsCSTab_DownloadingCompleted, JAPJDEEPBKDKIHOLCFHGKMMMOABLPDCANDCG);
            }, null);
        }
    }
}
