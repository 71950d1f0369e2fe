/*
 * Decides whether the selected terminal application should be moved to a newer build and, once the
 * user agrees, carries the move out. The constructor loads the version bounds and subscribes to
 * launcher exit and to overlay closing. CheckUpdateSupport checks the terminal version, the
 * Windows build and the installed desktop .NET runtime, and the show methods pass these results to
 * an overlay whose update action calls StartMigration. StartMigration waits for a running terminal
 * to close, then copies the chosen settings files into the new folder, starts the update check and
 * exits the launcher. The download runs in OnApplicationExit, gated by isMigrationPending, and
 * overlays raised while one is already shown wait in a static queue.
 */
namespace Launcher.Migration
{
    using Launcher;
    using Launcher.Models;
    using Launcher.Services;
    using Launcher.SubApps;
    using Launcher.Updater;
    using Microsoft.Win32;
    using OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    internal class CoreMigrationUpdater : MigrationUpdaterBase
    {
        /// <summary>
        /// Read from settings in the constructor; MigrateCScalp passes this to CheckUpdate, while
        /// MigrateBeldaRex uses the next field.
        /// </summary>
        private readonly string cScalpMigrationInfoUrl;
        private readonly string beldaRexMigrationInfoUrl;
        private IOverlayProvider overlayProvider;
        /// <summary>
        /// Lowest accepted build per OS, looked up by CheckWindowsSupport. An OS that is not a key
        /// here is reported as unsupported.
        /// </summary>
        private readonly Dictionary<OS, int> minimalBuildNumbers;
        /// <summary>
        /// Replaced with a fresh source on each StartMigration that has to wait, and handed to the
        /// pre-update window so that window can cancel the wait.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private SubApp launcherController;
        private IApplicationFlowController applicationFlowController;
        private MainWindow mainWindow;
        /// <summary>
        /// Created in StartMigration just before the migrate methods run; OnApplicationExit only
        /// touches it once isMigrationPending is set, which happens after it exists.
        /// </summary>
        private IUpdater updater;
        private readonly UpdateOwner updateOwner;
        private UpdateCoreViewContent updateCoreView;
        private PreUpdateViewModel preUpdateViewModel;
        private UpdaterCoreOverlay updaterCoreOverlay;
        /// <summary>
        /// These three start as version 0.0 and are given their real values by
        /// LoadMigrationVersions during construction.
        /// </summary>
        private Version requiredNetVersion = new Version();
        private Version minimalTerminalVersion = new Version();
        private Version maximalTerminalVersion = new Version();
        private List<string> settingsWhiteList;
        private List<string> settingsIgnoreList;
        /// <summary>
        /// Only one of the two names is used per run, chosen in StartMigration by comparing the
        /// selected application's UID with the BeldaRex UID.
        /// </summary>
        private readonly string cScalpMutexName = "CryptoScalp_tmdi";
        private readonly string beldaRexMutexName = "BeldaRex_tmdi";
        /// <summary>
        /// AutoReset, so each Set releases a single waiting call and the handle then closes again.
        /// Only the background polling task in StartMigration sets it.
        /// </summary>
        private EventWaitHandle terminalExitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
        /// <summary>
        /// Set only after settings were copied and the update check started; OnApplicationExit
        /// downloads only when this is true.
        /// </summary>
        private bool isMigrationPending;

        /// <summary>
        /// Static, so it is shared with the static IsOverlayShown flag across all instances;
        /// OnOverlaysClosed draws one queued overlay per close.
        /// </summary>
        public static Queue<UpdaterCoreOverlay> OverlayQueue = new Queue<UpdaterCoreOverlay>();

        /// <summary>
        /// These public fields hold the results of the last CheckUpdateSupport run and are copied
        /// into each overlay view model.
        /// </summary>
        public bool IsWindowsVersionUnknown;
        public bool IsWindowsSupport;
        public VersionInfo WindowsVersion;
        public bool IsNETSupport;
        public bool IsNETAvailable;
        public Launcher.Updater.NetVersionInfo AvailableNETVersion;
        public bool IsTerminalSupport;
        public Version TerminalVersion;
        public bool IsMigrationAvailable;

        public delegate void LogHandler(object sender, string message);
        public LogHandler OnLog;

        public static bool IsOverlayShown;

        /// <summary>
        /// Messages are dropped when nothing is subscribed to OnLog.
        /// </summary>
        private void Log(string message)
        {
            OnLog?.Invoke(this, message);
        }

        /// <summary>
        /// launcherController has to be assigned before LoadMigrationVersions runs, because that
        /// method reads its UID to choose which application's versions to fetch.
        /// </summary>
        public CoreMigrationUpdater(
            Version minimalVersion,
            Version maximalVersion,
            Version netVersion,
            IOverlayProvider overlayProvider,
            IApplicationFlowController applicationFlowController,
            SubApp launcherController,
            MainWindow mainWindow,
            UpdateCoreViewContent updateCoreView,
            UpdateOwner updateOwner,
            List<string> whiteList,
            List<string> ignoreList
        )
        {
            // Only a default; LoadMigrationVersions overwrites it a few lines below.
            IsMigrationAvailable = false;
            // Example: a Windows 10 machine on build 14393 or later passes CheckWindowsSupport,
            // one on build 10586 does not.
            minimalBuildNumbers = new Dictionary<OS, int>
            {
                {OS.Windows11, 22000},
                {OS.Windows10, 14393},
                {OS.WindowsServer2022, 20348},
                {OS.WindowsServer2019, 17763},
                {OS.WindowsServer2016, 14393},
                {OS.WindowsServer2012R2, 9600},
                {OS.WindowsServer2012, 9200}
            };

            cScalpMigrationInfoUrl = Launcher.Properties.Settings.Default.CScalpMigration_InfoUrl;
            beldaRexMigrationInfoUrl = Launcher.Properties.Settings.Default.BeldaRexMigration_InfoUrl;

            this.applicationFlowController = applicationFlowController;
            this.overlayProvider = overlayProvider;
            this.launcherController = launcherController;
            settingsWhiteList = whiteList;
            settingsIgnoreList = ignoreList;

            preUpdateViewModel = new PreUpdateViewModel();
            cancellationTokenSource = new CancellationTokenSource();

            LoadMigrationVersions(minimalVersion, maximalVersion, netVersion);
            this.updateOwner = updateOwner;
            // The download of the migration update happens in this handler, after ExitApplication
            // has been called by a migrate method.
            this.applicationFlowController.Application.Exit += OnApplicationExit;

            this.mainWindow = mainWindow;
            updaterCoreOverlay = new UpdaterCoreOverlay();
            this.updateCoreView = updateCoreView;
            // The handler is static and works on the static queue and flag, so it is subscribed
            // once per instance made.
            this.overlayProvider.OnOverlaysClosed += OnOverlaysClosed;
        }

        /// <summary>
        /// Does nothing unless the sender is an IOverlayProvider and an overlay was shown by this
        /// class. Example: with two overlays queued, the first two closes draw them in order and
        /// the third close clears IsOverlayShown.
        /// </summary>
        public static void OnOverlaysClosed(object sender)
        {
            if (sender is IOverlayProvider provider)
            {
                if (IsOverlayShown && OverlayQueue.Count > 0)
                {
                    var overlay = OverlayQueue.Dequeue();
                    provider.DrawOverlay(overlay);
                    IsOverlayShown = true;
                }
                else if (IsOverlayShown && OverlayQueue.Count == 0)
                {
                    IsOverlayShown = false;
                }
            }
        }

        /// <summary>
        /// The scope defaults to CScalp, so any UID that matches neither setting is treated as
        /// CScalp here. Three outcomes follow: server data with a .NET version above 0.0.0 supplies
        /// every bound; server data without one keeps the server's terminal bounds but the
        /// netVersion argument; no data uses every argument and disables migration.
        /// </summary>
        private void LoadMigrationVersions(Version minimalVersion, Version maximalVersion, Version netVersion)
        {
            var appScope = MigrationApp.CScalp;
            if (launcherController.MainInfo.UID == Launcher.Properties.Settings.Default.CScalp_UID) appScope = MigrationApp.CScalp;
            else if (launcherController.MainInfo.UID == Launcher.Properties.Settings.Default.BeldaRex_UID) appScope = MigrationApp.BeldaRex;
            var errorProcess = false;

            var v = ContentService.GetMigrationVersions(appScope, errorProcess);

            // A null DotNetVersion never compares greater than 0.0.0, so it falls into the second
            // branch. Example: a server value of 6.0.2 selects the first branch.
            if (v != null && v.DotNetVersion > new Version(0, 0, 0))
            {
                minimalTerminalVersion = v.MinimalVersion;
                maximalTerminalVersion = v.MaximalVersion;
                requiredNetVersion = v.DotNetVersion;

                IsMigrationAvailable = v.AvailableMigration;
            }
            else if (v != null)
            {
                minimalTerminalVersion = v.MinimalVersion;
                maximalTerminalVersion = v.MaximalVersion;
                requiredNetVersion = netVersion;

                IsMigrationAvailable = v.AvailableMigration;
            }
            else
            {
                minimalTerminalVersion = minimalVersion;
                maximalTerminalVersion = maximalVersion;
                requiredNetVersion = netVersion;

                IsMigrationAvailable = false;
            }
        }

        /// <summary>
        /// Returns true whenever any desktop runtime version is found, even one of another major
        /// version; CheckUpdateSupport decides later whether it is suitable. The x64 list is
        /// preferred over x86 when both exist. The outer key is released by the using declaration
        /// when the method returns.
        /// </summary>
        public bool TryGetNetVersion(out Launcher.Updater.NetVersionInfo netVersionInfo)
        {
            netVersionInfo = null;
            using RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\dotnet\Setup\InstalledVersions\");

            var isRegistryKeyFinded = false;
            var isX64Archetecture = false;
            var isX86Archetecture = false;

            if (registryKey != null)
            {
                string[] subKeyNames = registryKey.GetSubKeyNames();
                isRegistryKeyFinded = true;
                isX64Archetecture = subKeyNames.Contains("x64");
                isX86Archetecture = subKeyNames.Contains("x86");
            }

            if (isRegistryKeyFinded)
            {
                RegistryKey subKey = null;
                if (isX64Archetecture)
                {
                    subKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\dotnet\Setup\InstalledVersions\x64\sharedfx\Microsoft.WindowsDesktop.App");
                }
                else if (isX86Archetecture)
                {
                    subKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\dotnet\Setup\InstalledVersions\x86\sharedfx\Microsoft.WindowsDesktop.App");
                }
                if (subKey != null)
                {
                    string[] valueNames = subKey.GetValueNames();
                    // Only the value names are needed; each name is parsed into a NetVersionInfo
                    // below.
                    subKey.Close();

                    List<Launcher.Updater.NetVersionInfo> listProgramFilesNetVersion = valueNames.Select(x => new Launcher.Updater.NetVersionInfo(x)).ToList();
                    List<Launcher.Updater.NetVersionInfo> listProgramFilesIdealNetVersion = new List<Launcher.Updater.NetVersionInfo>();

                    foreach (Launcher.Updater.NetVersionInfo netVersion in listProgramFilesNetVersion)
                    {
                        // Example: with 6.0.5 required and 6.0.3, 6.0.10 and 7.0.1 installed, only
                        // 6.0.10 passes this test and becomes the result.
                        if (netVersion.Version >= requiredNetVersion && netVersion.Version.Major == requiredNetVersion.Major)
                        {
                            listProgramFilesIdealNetVersion.Add(netVersion);
                        }
                    }

                    if (listProgramFilesIdealNetVersion.Count > 0)
                    {
                        netVersionInfo = listProgramFilesIdealNetVersion.Max();
                        return true;
                    }
                    else if (listProgramFilesNetVersion.Count > 0)
                    {
                        netVersionInfo = listProgramFilesNetVersion.Max();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// When OSHelper reports the system as unsupported, windowsVersion stays null and
        /// isVersionUnknown is true. Otherwise the version info is always filled in, and the result
        /// compares the current build with the minimum for that OS; Windows Server 2019 on build
        /// 17763 passes.
        /// </summary>
        public bool CheckWindowsSupport(out VersionInfo windowsVersion, out bool isVersionUnknown)
        {
            isVersionUnknown = false;
            windowsVersion = null;

            if (!OSHelper.IsSupported)
            {
                isVersionUnknown = true;
                return false;
            }

            OS glctOS = OSHelper.GetOperatingSystem();
            windowsVersion = OSHelper.GetVersionInfo();

            if (minimalBuildNumbers.ContainsKey(glctOS))
            {
                int glctVersion = minimalBuildNumbers[glctOS];
                return OSHelper.BuildNumber >= glctVersion;
            }

            return false;
        }

        /// <summary>
        /// Draws the overlay only when every check passes, while ShowUpdateOverlay below always
        /// draws it and passes the check result in IsUpdateSupport. The overlay's close action
        /// closes all overlays and its update action calls StartMigration.
        /// </summary>
        public void ShowUpdateOverlayIfSupported()
        {
            bool isUpdateSupport = CheckUpdateSupport();

            if (isUpdateSupport)
            {
                UpdaterCoreOverlayViewModel viewModel = new UpdaterCoreOverlayViewModel()
                {
                    View = updateCoreView,
                    WindowsVersion = WindowsVersion,
                    IsWindowsSupport = IsWindowsSupport,
                    IsNETAvailable = IsNETAvailable,
                    IsNETSupport = IsNETSupport,
                    AvailableNETVersion = AvailableNETVersion,
                    TerminalVersion = TerminalVersion,
                    IsTerminalSupport = IsTerminalSupport,
                    IsUpdateSupport = isUpdateSupport,
                    IsCanUpdate = true
                };
                viewModel.OnCloseOverlay += overlayProvider.CloseAll;
                viewModel.OnUpdateOverlay += StartMigration;

                DrawUpdateOverlay(viewModel);
            }
        }

        public void ShowUpdateOverlay()
        {
            bool isUpdateSupport = CheckUpdateSupport();

            UpdaterCoreOverlayViewModel viewModel = new UpdaterCoreOverlayViewModel()
            {
                View = updateCoreView,
                WindowsVersion = WindowsVersion,
                IsWindowsSupport = IsWindowsSupport,
                IsNETAvailable = IsNETAvailable,
                IsNETSupport = IsNETSupport,
                AvailableNETVersion = AvailableNETVersion,
                TerminalVersion = TerminalVersion,
                IsTerminalSupport = IsTerminalSupport,
                IsUpdateSupport = isUpdateSupport,
                IsCanUpdate = true
            };
            viewModel.OnCloseOverlay += overlayProvider.CloseAll;
            viewModel.OnUpdateOverlay += StartMigration;

            DrawUpdateOverlay(viewModel);
        }

        /// <summary>
        /// One overlay object is reused for every draw. When an overlay is already showing, the
        /// view model is swapped onto that object and the object is queued; the queued copy is
        /// later drawn by OnOverlaysClosed without the width settings.
        /// </summary>
        private void DrawUpdateOverlay(UpdaterCoreOverlayViewModel viewModel)
        {
            if (!IsOverlayShown)
            {
                updaterCoreOverlay.ViewModel = viewModel;
                OverlaySystem.OverlaySettings settings = new OverlaySystem.OverlaySettings();
                settings.MaxWidth = 598;
                overlayProvider.DrawOverlayWithSettings(updaterCoreOverlay, settings);
                IsOverlayShown = true;
            }
            else
            {
                updaterCoreOverlay.ViewModel = viewModel;
                OverlayQueue.Enqueue(updaterCoreOverlay);
            }
        }

        internal bool IsMutexExists(string name)
        {
            // The opened mutex is thrown away; only whether the name exists matters.
            return Mutex.TryOpenExisting(name, out _);
        }

        /// <summary>
        /// async void, so exceptions are not returned to the caller. IsCanUpdate stays false while
        /// this runs, and each early return below sets it back to true.
        /// </summary>
        internal async void StartMigration()
        {
            var isCanceled = false;

            updaterCoreOverlay.ViewModel.IsCanUpdate = false;
            var mutexName = launcherController.MainInfo.UID == Launcher.Properties.Settings.Default.BeldaRex_UID ? beldaRexMutexName : cScalpMutexName;
            // A named mutex of the selected application that still exists is taken to mean its
            // terminal is running. If it is absent, migration starts at once without the
            // pre-update window.
            if (IsMutexExists(mutexName))
            {
                cancellationTokenSource = new CancellationTokenSource();
                CancellationToken cancellationToken = cancellationTokenSource.Token;
                CancellationTokenRegistration registration = cancellationToken.Register(() =>
                {
                    isCanceled = true;
                });

                var isAutoCanceled = false;
                try
                {
                    // The task is not awaited; it reports through terminalExitHandle. It checks 21
                    // times with a 500 ms pause after each check, so the migration is cancelled
                    // automatically after about 10.5 seconds if the terminal keeps running.
                    Task.Run(async () =>
                    {
                        for (int i = 0; i <= 20; i++)
                        {
                            if (isCanceled)
                            {
                                terminalExitHandle.Set();
                                return;
                            }

                            if (!IsMutexExists(mutexName))
                            {
                                terminalExitHandle.Set();
                                return;
                            }

                            await Task.Delay(500);
                        }

                        // isAutoCanceled separates this timeout from a cancel coming from the
                        // pre-update window through the token registration.
                        isCanceled = true;
                        isAutoCanceled = true;
                        terminalExitHandle.Set();
                    });

                    preUpdateViewModel = new PreUpdateViewModel();
                    preUpdateViewModel.IsNeedCloseTerminal = true;
                    preUpdateViewModel.CancellationTokenSource = cancellationTokenSource;

                    var preUpdateWindow = new PreUpdate();
                    preUpdateWindow.ViewModel = preUpdateViewModel;
                    preUpdateWindow.Owner = mainWindow;
                    preUpdateWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    preUpdateWindow.Show();

                    // Launching is blocked while the launcher waits for the terminal to close and
                    // is allowed again once the wait ends.
                    launcherController.ViewModel.CanLaunch = false;
                    await ExtensionWPF.WaitHandleExtensions.AsTask(terminalExitHandle);

                    // The wait is over: closing the window cancels its source, which must not count
                    // as a user cancel.
                    registration.Dispose();
                    preUpdateWindow.Close();
                    launcherController.ViewModel.CanLaunch = true;

                    // User cancel and timeout each show their own message and leave the overlay
                    // ready for another attempt; only the case where the mutex disappeared goes on
                    // to the migration.
                    if (isCanceled && !isAutoCanceled)
                    {
                        MessageBox.Show(Launcher.Properties.Resources.lcl_txt_CoreUpdater_UserCancelUpdate,
                            Launcher.Properties.Resources.lcl_txt_CoreUpdater_CancelUpdate_Header,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                        updaterCoreOverlay.ViewModel.IsCanUpdate = true;
                        return;
                    }

                    if (isCanceled && isAutoCanceled)
                    {
                        MessageBox.Show(Launcher.Properties.Resources.lcl_txt_CoreUpdater_AutoCancelUpdate,
                            Launcher.Properties.Resources.lcl_txt_CoreUpdater_CancelUpdate_Header,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                        updaterCoreOverlay.ViewModel.IsCanUpdate = true;
                        return;
                    }
                }
                finally
                {
                    registration.Dispose();
                }
            }

            // The updater is created with the selected terminal's current version, which it uses
            // to compare against the update it finds. It is read here, as the search sets it after
            // this object is made.
            updater = new AutoUpdaterAdapter(launcherController.MainInfo.Version, true, updateOwner);

            if (launcherController.MainInfo.UID == Launcher.Properties.Settings.Default.CScalp_UID)
            {
                MigrateCScalp();
            }
            else if (launcherController.MainInfo.UID == Launcher.Properties.Settings.Default.BeldaRex_UID)
            {
                MigrateBeldaRex();
            }
        }

        /// <summary>
        /// The label in innerUpdate only marks the log lines. Both paths are built from the current
        /// directory: with C:\Apps as the current directory and a subdirectory setting of X, the
        /// path is C:\Apps\X.
        /// </summary>
        private void MigrateCScalp()
        {
            var innerUpdate = "MigrationCSUpdate";
            launcherController.ViewModel.CanLaunch = true;

            var cScalpOldDirectoryName = Environment.CurrentDirectory + @"\" + Launcher.Properties.Settings.Default.CScalpOld_SubdirName;
            var cScalpDirectoryName = Environment.CurrentDirectory + @"\" + Launcher.Properties.Settings.Default.CScalp_SubdirName;
            // Settings are copied into the new folder first, then the update is checked, and the
            // application exits last, which triggers the download in OnApplicationExit. A failed
            // copy stops the migration there.
            if (!CopySettings(cScalpOldDirectoryName, cScalpDirectoryName, innerUpdate))
                return;

            updater.CheckUpdate(cScalpMigrationInfoUrl, UpdateOwner.CScalp);

            // Has to be set before ExitApplication so that the Exit handler sees it and starts the
            // download.
            isMigrationPending = true;

            Log($"{innerUpdate}" + ": waiting for application exit");
            applicationFlowController.ExitApplication();
        }

        /// <summary>
        /// Follows the same steps as MigrateCScalp, using the BeldaRex directory settings and
        /// migration info URL.
        /// </summary>
        private void MigrateBeldaRex()
        {
            var innerUpdate = "MigrationPBUpdate";
            launcherController.ViewModel.CanLaunch = true;

            var beldaRexOldDirectoryName = Environment.CurrentDirectory + @"\" + Launcher.Properties.Settings.Default.BeldaRexOld_SubdirName;
            var beldaRexDirectoryName = Environment.CurrentDirectory + @"\" + Launcher.Properties.Settings.Default.BeldaRex_SubdirName;
            if (!CopySettings(beldaRexOldDirectoryName, beldaRexDirectoryName, innerUpdate))
                return;

            // The adapter only takes results for the owner it was made for.
            updater.CheckUpdate(beldaRexMigrationInfoUrl, updateOwner);

            isMigrationPending = true;

            Log($"{innerUpdate}" + ": waiting for application exit");
            applicationFlowController.ExitApplication();
        }

        /// <summary>
        /// Any exception, whether from creating the folder or from a single file copy, is shown
        /// with its text in place of {replace}. Files copied before the failure stay in the
        /// destination.
        /// </summary>
        private bool CopySettings(string sourceDirectory, string destinationDirectory, string updateName)
        {
            try
            {
                Directory.CreateDirectory(destinationDirectory);

                //Обработка файлов настроек
                CopyFiles(sourceDirectory, destinationDirectory, settingsWhiteList.ToArray(), settingsIgnoreList.ToArray());
                Log(updateName + ": Settings files copied");
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(Launcher.Properties.Resources.lcl_txt_CoreUpdater_FileOrDirectoryAccesDenied.Replace("{replace}", ex.Message),
                    Launcher.Properties.Resources.lcl_txt_CoreUpdater_UpdateNotPosible_Header,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                updaterCoreOverlay.ViewModel.IsCanUpdate = true;
                return false;
            }
        }

        /// <summary>
        /// Download failures and exceptions are only logged and never rethrown, so the launcher
        /// still exits.
        /// </summary>
        public void OnApplicationExit(object sender, ExitEventArgs e)
        {
            var method = "OnAppExit";
            if (isMigrationPending == true)
            {
                try
                {
                    Log(method + ": downloading migration update");
                    if (!updater.DownloadUpdate())
                    {
                        Log(method + ": failed to download migration update");
                    }
                }
                catch (Exception err)
                {
                    Log($"{method}" + ": " + err.Message);
                }
            }
        }

        /// <summary>
        /// Also stores the current terminal version. The maximal version is exclusive and the
        /// minimal one is not checked: with a maximum of 2.0, terminal 1.9 needs migration and 2.0
        /// does not.
        /// </summary>
        public bool IsMigrationRequired()
        {
            TerminalVersion = launcherController.MainInfo.Version;
            if (TerminalVersion < maximalTerminalVersion && IsMigrationAvailable == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The patterns are plain substrings of the full path, not wildcards. A file is kept when
        /// its path contains any include pattern, then dropped when it contains any exclude
        /// pattern; an empty include array copies nothing. Example: include "settings" matches
        /// C:\Apps\old\data\settings.xml, which is copied to the destination's data\settings.xml
        /// and overwrites an existing file.
        /// </summary>
        public void CopyFiles(string sourcePath, string destinationPath, string[] includePatterns, string[] excludePatterns = null)
        {
            string[] whiteArray = includePatterns;
            bool ignoreArray = excludePatterns != null;
            List<string> ignoreList = null;

            FileInfo fileDest = new FileInfo(destinationPath);
            // This creates the parent of destinationPath, not destinationPath itself; CopySettings
            // has already created the destination folder.
            fileDest.Directory?.Create();

            DirectoryInfo sourceDirectory = new DirectoryInfo(sourcePath);
            var sourceItems = sourceDirectory.GetFiles("*", SearchOption.AllDirectories).Where(x => whiteArray.ToList().Exists(i => x.FullName.Contains(i))).ToArray();
            if (ignoreArray)
            {
                ignoreList = excludePatterns.ToList();
                var excludedItems = sourceItems.Where(x => ignoreList.Exists(i => x.FullName.Contains(i))).ToList();
                sourceItems = sourceItems.Except(excludedItems).ToArray();
            }

            foreach (var item in sourceItems)
            {
                var itemDestinationPath = Path.Combine(destinationPath, GetRelativePath(item.FullName, sourcePath));

                FileInfo itemNew = new FileInfo(itemDestinationPath);
                // Subfolders under the destination are created as needed, so the source tree
                // structure is kept.
                itemNew.Directory?.Create();

                item.CopyTo(Path.Combine(destinationPath, GetRelativePath(item.FullName, sourcePath)), true);
            }
        }

        /// <summary>
        /// Removes every occurrence of basePath and then one leading separator. Example:
        /// C:\Apps\old\a\b.xml with base C:\Apps\old gives \a\b.xml and then a\b.xml.
        /// </summary>
        private string GetRelativePath(string fullPath, string basePath)
        {
            var relativePath = fullPath.Replace(basePath, "");
            if (relativePath.StartsWith(@"\") || relativePath.StartsWith(@"/"))
            {
                relativePath = relativePath.Substring(1);
            }
            return relativePath;
        }

        /// <summary>
        /// Returns false early when no migration is needed; in that case the Windows and .NET
        /// fields keep whatever values they had before. An exception in either check is logged, and
        /// the matching flag keeps its previous value, which is false at the start.
        /// </summary>
        private bool CheckUpdateSupport()
        {
            TerminalVersion = launcherController.MainInfo.Version;

            if (!(TerminalVersion < maximalTerminalVersion && IsMigrationAvailable == true))
            {
                return false;
            }

            try
            {
                IsWindowsSupport = CheckWindowsSupport(out WindowsVersion, out IsWindowsVersionUnknown);
            }
            catch (Exception e)
            {
                Log("[ERROR CHECK WINDOWS]" + $": {e.ToString()}");
            }

            try
            {
                IsNETAvailable = TryGetNetVersion(out AvailableNETVersion);
            }
            catch (Exception e)
            {
                Log("[ERROR CHECK .NET]" + $": {e.ToString()}");
            }

            if (IsNETAvailable)
            {
                // Same rule as in TryGetNetVersion: with 6.0.0 required, 6.0.10 is supported and
                // 7.0.1 is not.
                IsNETSupport = AvailableNETVersion.Version >= requiredNetVersion && AvailableNETVersion.Version.Major == requiredNetVersion.Major;
            }

            // The minimum is inclusive and the maximum exclusive: with bounds 1.5 and 2.0, a
            // terminal at 1.4 is not supported.
            IsTerminalSupport = TerminalVersion >= minimalTerminalVersion && TerminalVersion < maximalTerminalVersion;

            return IsWindowsSupport && IsNETSupport && IsTerminalSupport;
        }
    }
}
