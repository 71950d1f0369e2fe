/*
 * Gathers client log folders into a zip archive and opens its folder, and routes window, tray and
 * command events to launching, overlays, tray restore and shutdown. ZipLogsAndOpenArchiveLocation
 * resolves each client's folders through GetClientDataPaths and copies them into a temp folder
 * with CopyDirectory. It then zips that folder, and while it runs it shows and hides overlay
 * progress through posts to the given synchronization context. ExecuteInMainThread runs actions on
 * the WPF dispatcher thread. The nested update holders apply community content, banner and
 * broadcast changes to the lists in ContentService and to the lists bound to _mainWindow, matching
 * items by id and keeping their order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Launcher.Entity;
using Launcher.Models;
using Launcher.Service;
using OverlaySystem;
using Launcher;
using Launcher.Helpers;
using Launcher.Services;
using Launcher.Updater;
using Properties = Launcher.Properties;
using Application = System.Windows.Application;
using File = System.IO.File;
using Path = System.IO.Path;
using Process = System.Diagnostics.Process;
using SynchronizationContext = System.Threading.SynchronizationContext;
using Task = System.Threading.Tasks.Task;

namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE
{
    internal partial class IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH : IApplicationFlowController, IOverlayProvider
    {
        // Список языков
        public static List<LanguageInfo> Languages = new List<LanguageInfo>
        {
            new LanguageInfo("ru", "Русский"),
            new LanguageInfo("en", "English"),
            new LanguageInfo("es", "Spanish"),
        };

        /// <summary>
        /// Returns true only after the archive file is found on disk following zipping. It returns
        /// false when none of the three log paths exists, and it retries once without compression
        /// if any step throws. The optional overlay gets progress show and hide posts only when
        /// both the context and the manager are given.
        /// </summary>
        public static bool ZipLogsAndOpenArchiveLocation(
            string launchLogPath,
            string clientTag,
            SynchronizationContext synchronizationContext = null,
            OverlayManager overlayManager = null,
            CompressionLevel compressionLevel = CompressionLevel.Optimal,
            string firstClientLogPath = null, string secondClientLogPath = null, IEnumerable<string> excludedDirectories = null)
        {
            // The manager is kept in a local so that the retry call below passes on the same
            // instance.
            var ik = overlayManager;
            bool zipSucceeded = false;

            // Exclusions are folder paths relative to each copied Log folder, matched
            // case-insensitively. For example "/Sub/Inner/" normalizes to "Sub\Inner", which is
            // the form CopyDirectory builds with Path.Combine. Blank entries are dropped. An entry
            // such as "/" normalizes to "", which matches the Log root itself, so its whole copy
            // is skipped.
            HashSet<string> excludedDirectorySet = new HashSet<string>(
                (excludedDirectories ?? Enumerable.Empty<string>())
                    .Where(directory => !string.IsNullOrWhiteSpace(directory))
                    .Select(NormalizeRelativePath),
            StringComparer.OrdinalIgnoreCase);

            try
            {
                // Post is asynchronous, so the progress becomes visible on the context's thread
                // while the work continues here. A failing post is ignored so that it cannot stop
                // the archive.
                if (synchronizationContext != null && ik != null)
                {
                    try { synchronizationContext.Post(NPDCLMFCMLHKGHNAADMCCNFAKBOOLCNJEPCI, ik); }
                    catch { /* ignore */ }
                }

                //
                // Проверка наличия хотя бы одного из файлов
                //
                bool hasLaunchLog = File.Exists(launchLogPath);
                // The two client paths are optional, so they are checked for null or empty before
                // File.Exists. The launch log path is passed to File.Exists as given.
                bool hasRootCS = !string.IsNullOrEmpty(firstClientLogPath) && File.Exists(firstClientLogPath);
                bool hasLauncherLog = !string.IsNullOrEmpty(secondClientLogPath) && File.Exists(secondClientLogPath);

                // With none of the three files present, nothing is created and the method logs the
                // failure and returns false.
                if (hasLaunchLog || hasRootCS || hasLauncherLog)
                {
                    // The name is the client tag, "_logs_" and the date as two-digit day, month
                    // and year, so every run on the same day targets the same file name.
                    string archiveFileName =
                        clientTag
                        + "_" + "logs" + "_"
                        + DateTime.Now.ToString("ddMMyy") + ".zip";

                    // The folder comes from application settings and is resolved under the
                    // executable's base directory unless that setting is an absolute path.
                    string archiveDirectoryPath =
                        Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Properties.Settings.Default.ArchiveLogDirectory);

                    string archiveAbsoluteFilePath = Path.Combine(archiveDirectoryPath, archiveFileName);

                    // GetTempPath ends with a separator, so plain concatenation gives a fresh
                    // random folder name under the temp directory.
                    string tempDirectoryPath = Path.GetTempPath() + Path.GetRandomFileName();

                    // Чистим старый архив из archiveLogsDirectory
                    ClearArchiveDirectory(archiveDirectoryPath);

                    // The archive folder is created after clearing, so a first run works even when
                    // the folder does not exist yet.
                    Directory.CreateDirectory(archiveDirectoryPath);
                    Directory.CreateDirectory(tempDirectoryPath);

                    // ZipFile.CreateFromDirectory throws if the destination exists.
                    // ClearArchiveDirectory stops at its first failed delete, so this removes a
                    // same-named archive that clearing may have left.
                    if (File.Exists(archiveAbsoluteFilePath))
                    {
                        File.Delete(archiveAbsoluteFilePath);
                    }

                    // Each found client gets its own subfolder in the temp folder (CS_a, CS_b,
                    // CS), so two clients in one folder are copied twice rather than merged.
                    if (hasRootCS)
                    {
                        // Only the Log folder and the ModulesChildrenGroups.net file are copied;
                        // the returned Data path is not used here.
                        var clientDataPaths = GetClientDataPaths(firstClientLogPath);
                        string debugDestination = Path.Combine(tempDirectoryPath, "CS_a");
                        CopyDirectory(clientDataPaths.logPath, debugDestination, string.Empty, excludedDirectorySet);
                        // The source here is a file path, which CopyDirectory copies into the folder.
                        CopyDirectory(clientDataPaths.childrenGroupsJsonPath, debugDestination, "Dsc", excludedDirectorySet);
                        zipSucceeded = true;
                    }

                    if (hasLauncherLog)
                    {
                        // The second optional client mirrors the first, landing in CS_b with its
                        // Log contents and the ModulesChildrenGroups.net file.
                        var launcherPaths = GetClientDataPaths(secondClientLogPath);
                        string debugDstLauncher = Path.Combine(tempDirectoryPath, "CS_b");
                        CopyDirectory(launcherPaths.logPath, debugDstLauncher, string.Empty, excludedDirectorySet);
                        CopyDirectory(launcherPaths.childrenGroupsJsonPath, debugDstLauncher, "Dsc", excludedDirectorySet);
                        zipSucceeded = true;
                    }

                    if (hasLaunchLog)
                    {
                        // The launch log's client goes into CS. This branch runs last, so its
                        // files are copied after those of the optional clients.
                        var launchPaths = GetClientDataPaths(launchLogPath);
                        string src = Path.Combine(tempDirectoryPath, "CS");
                        CopyDirectory(launchPaths.logPath, src, string.Empty, excludedDirectorySet);
                        CopyDirectory(launchPaths.childrenGroupsJsonPath, src, "Dsc", excludedDirectorySet);
                        zipSucceeded = true;
                    }

                    // Zips CS + Data
                    if (zipSucceeded)
                    {
                        // includeBaseDirectory is false, so the archive root holds the CS_a, CS_b
                        // and CS folders directly, not the random temp folder name.
                        ZipFile.CreateFromDirectory(tempDirectoryPath, archiveAbsoluteFilePath, compressionLevel, false);
                        // UseShellExecute opens the archive folder in the system shell so the user
                        // can pick up the zip.
                        Process.Start(new ProcessStartInfo(archiveDirectoryPath) { UseShellExecute = true });
                        // From here the result reflects whether the archive actually exists, not
                        // just that files were copied.
                        zipSucceeded = File.Exists(archiveAbsoluteFilePath);
                    }

                    // The temp folder is deleted in the background without being awaited, so the
                    // caller returns before cleanup ends. A failed delete is only logged.
                    Task.Run(() =>
                    {
                        try
                        {
                            if (Directory.Exists(tempDirectoryPath))
                                Directory.Delete(tempDirectoryPath, true);
                        }
                        catch (Exception ex)
                        {
                            DebugLog(ex.ToString());
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Every failure in the block above lands here after being logged.
                DebugLog(ex.ToString());

                // The retry passes NoCompression, so this branch cannot fire again inside it and
                // there is at most one retry. The retry posts its own show and hide, and this
                // call's finally posts one more hide after it returns.
                if (compressionLevel != CompressionLevel.NoCompression)
                    return ZipLogsAndOpenArchiveLocation(launchLogPath, clientTag,
                        synchronizationContext, ik, CompressionLevel.NoCompression, firstClientLogPath, secondClientLogPath, excludedDirectories);
            }
            finally
            {
                // The hide is posted on every path, including the retry and the no-files case, so
                // the progress shown above does not stay visible.
                if (synchronizationContext != null && ik != null)
                {
                    try { synchronizationContext.Post(AMJONFABHHECLDJCFLCIALIKFPFOHIEBMCCG, ik); }
                    catch { /* ignore */ }
                }
            }

            // The tag and launch path go into the log so that a failed attempt can be traced to
            // its client.
            if (!zipSucceeded)
            {
                DebugLog("ZipLogsAndOpenArchiveLocation: Failed - " +
                    $"Path={launchLogPath}; ClientTag={clientTag}");
            }
            return zipSucceeded;
        }

        /// <summary>
        /// Copies files, then recurses into subfolders, building relativePath from the root, e.g.
        /// "" then "Sub" then "Sub\Inner". A source that is a file is copied into destinationPath.
        /// A missing source returns silently. A file that cannot be copied (held by a running
        /// client) is logged and skipped; any other exception is logged and ends the copy of this
        /// folder only, so the archive may be partial.
        /// </summary>
        private static void CopyDirectory(
                                                          string sourcePath,
                                                          string destinationPath,
                                                          string relativePath,
                                                          ISet<string> excludedDirectorySet = null)
        {
            // Any exception not handled per file is logged here and ends only this call, so the
            // caller and any sibling folders still continue.
            try
            {
                // When the source is a file, relativePath and the exclusions are not consulted, so
                // a file source is always copied.
                if (File.Exists(sourcePath))
                {
                    Directory.CreateDirectory(destinationPath);
                    File.Copy(sourcePath, Path.Combine(destinationPath, Path.GetFileName(sourcePath)));
                    return;
                }
                DirectoryInfo sourceDirectoryInfo = new DirectoryInfo(sourcePath);
                // A missing Log folder is normal for a client that never wrote logs, so it returns
                // without creating the destination.
                if (!sourceDirectoryInfo.Exists) return;

                // Если текущая директория целиком в списке исключений — выходим
                if (excludedDirectorySet != null && excludedDirectorySet.Contains(relativePath)) return;

                // The destination is created only after the exclusion check, so an excluded folder
                // leaves no empty copy in the archive.
                Directory.CreateDirectory(destinationPath);

                foreach (FileInfo fileInfo in sourceDirectoryInfo.GetFiles())
                {
                    string targetPath = Path.Combine(destinationPath, fileInfo.Name);
                    // A file held open by a running client raises IOException. Catching it per
                    // file lets the remaining files be copied.
                    try
                    {
                        fileInfo.CopyTo(targetPath);
                    }
                    catch (IOException ex)
                    {
                        DebugLog(ex.ToString());
                    }
                }

                foreach (DirectoryInfo subDirectoryInfo in sourceDirectoryInfo.GetDirectories())
                {
                    // For example, with relativePath "Sub" and a child "Inner", this gives
                    // "Sub\Inner", the form used by the normalized exclusions.
                    string nextRelativePath = Path.Combine(relativePath, subDirectoryInfo.Name);

                    // Excluded children are skipped here before recursing. The root-level check
                    // above covers the top folder, whose relativePath is "".
                    if (excludedDirectorySet == null || !excludedDirectorySet.Contains(nextRelativePath))
                    {
                        string targetPath = Path.Combine(destinationPath, subDirectoryInfo.Name);
                        CopyDirectory(
                            subDirectoryInfo.FullName,
                            targetPath,
                            nextRelativePath,
                            excludedDirectorySet);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog(ex.ToString());
            }
        }

        /// <summary>
        /// Deletes only the top-level files of the archive folder and leaves subfolders alone. The
        /// first delete that throws ends the loop and is logged, so later files remain.
        /// </summary>
        private static void ClearArchiveDirectory(string archiveDirectoryPath)
        {
            try
            {
                if (Directory.Exists(archiveDirectoryPath))
                {
                    // Removes old zip archive from archiveLogsDirectory.
                    foreach (string file in Directory.GetFiles(archiveDirectoryPath))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog(ex.ToString());
            }
        }

        /// <summary>
        /// Posted with the overlay manager as state: shows its progress while the logs are gathered.
        /// </summary>
        private static void NPDCLMFCMLHKGHNAADMCCNFAKBOOLCNJEPCI(object state)
        {
            ((OverlayManager)state).ProgressVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Posted with the overlay manager as state: hides the progress once the archive is done.
        /// </summary>
        private static void AMJONFABHHECLDJCFLCIALIKFPFOHIEBMCCG(object state)
        {
            ((OverlayManager)state).ProgressVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Messages are dropped silently while _log is null.
        /// </summary>
        private static void DebugLog(string message)
        {
            _log?.DebugPrint(message);
        }

        /// <summary>
        /// The action runs inline when the caller is already on the dispatcher thread or no
        /// dispatcher is available. Otherwise Invoke blocks the caller until the action has run on
        /// the UI thread.
        /// </summary>
        void IApplicationFlowController.ExecuteInMainThread(Action action)
        {
            if (action == null)
            {
                // A null action is rejected at once rather than being dispatched and failing later
                // on the UI thread.
                throw new ArgumentNullException(nameof(action));
            }

            Dispatcher dispatcher = Application.Current.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
        /// <summary>
        /// Read fresh on each access, so it follows whatever Application.Current is at that moment.
        /// </summary>
        Application IApplicationFlowController.Application => Application.Current;
        /// <summary>
        /// Prefixes the runtime type name, e.g. a source of type Foo with "started" logs "Foo:
        /// started". The source must not be null.
        /// </summary>
        internal void LogMessage(object source, string message)
        {
            DebugLog(source.GetType().Name + ": " + message);
        }

        internal static void LogMessageFor(object source, string message)
        {
            DebugLog(source.GetType().Name + ": " + message);
        }

        /// <summary>
        /// The overload taking a Type serves static callers that have no instance to pass.
        /// </summary>
        internal static void LogMessageFor(Type sourceType, string message)
        {
            DebugLog(sourceType.Name + ": " + message);
        }
        /// <summary>
        /// Exit from the flow controller, window closing and the tray exit item all end in Stop.
        /// </summary>
        void IApplicationFlowController.ExitApplication()
        {
            Stop();
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// A null updateInfo or one with no update is ignored. The notice is queued on the window's
        /// dispatcher without waiting.
        /// </summary>
        private void OnUpdateChecked(UpdateInfo updateInfo)
        {
            if (updateInfo?.IsUpdateAvailable == true)
            {
                _mainWindow?.Dispatcher.BeginInvoke((Action)_mainWindow.ShowUpdateAvailable);
            }
        }

        /// <summary>
        /// The string argument is not used. Minimizing is queued on the window's dispatcher because
        /// the request can arrive off the UI thread.
        /// </summary>
        private void OnMinimizeRequested(string value)
        {
            _mainWindow?.Dispatcher.BeginInvoke((Action)(() =>
            {
                _mainWindow.WindowState = WindowState.Minimized;
            }));
        }

        /// <summary>
        /// The four launch commands differ only in which of the three boolean arguments they set:
        /// none, the first, the second or the third.
        /// </summary>
        private void OnLaunchCommand(object parameter)
        {
            LaunchSubApp(GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB, false, false, false);
        }

        private void OnLaunchCommandFirstFlag(object parameter)
        {
            LaunchSubApp(GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB, true, false, false);
        }

        private void OnFlowCommand(object parameter)
        {
            FAJMHEOADCHIKCOILOHHLNPBCHFEAAHFHCHP.ShowUpdateOverlayIfSupported();
        }

        private void OnLaunchCommandThirdFlag(object parameter)
        {
            LaunchSubApp(GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB, false, false, true);
        }

        private void OnLaunchCommandSecondFlag(object parameter)
        {
            LaunchSubApp(GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB, false, true, false);
        }

        /// <summary>
        /// CScalp tile: the settings button opens SettingsOverlay (its text, the alert and the logs
        /// action of the tile's OverlayContent), the info button CScalpOverlay (text as its link).
        /// </summary>
        private void OnDrawOverlayRequested(object target, SubAppOverlaySettings overlaySettings)
        {
            // The target must be a FrameworkElement or the cast throws. Only the button named
            // "cntrl_SettingsButton" gets the settings overlay; any other target gets the info
            // overlay.
            if (((FrameworkElement)target).Name == "cntrl_SettingsButton")
            {
                var settingsOverlay = new SettingsOverlay() { Header = overlaySettings.Text, DataContext = overlaySettings.OverlaySettings };
                settingsOverlay.CloseOverlayRequest += _ => CloseAll();
                // A new overlay is built on each request, so this handler is attached to that
                // instance only.
                settingsOverlay.OpenLocationRequest += overlaySettings.OverlaySettings.ButtonAction;
                DrawOverlay((FrameworkElement)target, settingsOverlay);
                return;
            }
            var cscalpOverlay = new CScalpOverlay() { DataContext = overlaySettings.Text };
            cscalpOverlay.CloseOverlayRequest += _ => CloseAll();
            DrawOverlay((FrameworkElement)target, cscalpOverlay);
        }

        /// <summary>
        /// Trade diary tile opens TradeDiaryOverlay, the BeldaRex tile BeldaRexOverlay; the button
        /// carries its tile's view model as DataContext.
        /// </summary>
        private void OnDrawSubAppOverlayRequested(object target, SubAppOverlaySettings overlaySettings)
        {
            // DataContext is typed as object, so this is a reference comparison with that view
            // model instance.
            if (((FrameworkElement)target).DataContext == MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.ViewModel)
            {
                var beldaRexOverlay = new BeldaRexOverlay() { DataContext = overlaySettings.Text };
                beldaRexOverlay.CloseOverlayRequest += _ => CloseAll();
                DrawOverlay((FrameworkElement)target, beldaRexOverlay);
                return;
            }
            var tradeDiaryOverlay = new TradeDiaryOverlay() { DataContext = overlaySettings.Text };
            tradeDiaryOverlay.CloseOverlayRequest += _ => CloseAll();
            DrawOverlay((FrameworkElement)target, tradeDiaryOverlay);
        }

        /// <summary>
        /// Unlike OnLaunchCommand, this path checks CanLaunch first and does nothing when launching
        /// is not allowed.
        /// </summary>
        private void OnPrimaryLaunchRequested(object sender, EventArgs e)
        {
            if (GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch)
            {
                LaunchSubApp(GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB, false, false, false);
            }
        }

        private void OnSecondaryLaunchRequested(object sender, EventArgs e)
        {
            // PB has no exe: as its tile's launch does, the item opens its site.
            if (MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.ViewModel.CanLaunch)
            {
                HyperlinkHelper.StartUriProccess(Properties.Resources.lcl_txt_PropBroker_Url);
            }
        }

        private void OnActionRequested(object sender, EventArgs e)
        {
            RestoreFromTray();
        }

        private void OnExitRequested(object sender, EventArgs e)
        {
            Stop();
        }

        private void OnCultureChanged(CultureInfo culture)
        {
            UpdateCultureIfExisting(culture);
        }

        /// <summary>
        /// For example "C:\A\client.exe" gives "C:\A\Log", "C:\A\Data" and
        /// "C:\A\ModulesChildrenGroups.net". A path with no directory part yields null, and
        /// Path.Combine then throws.
        /// </summary>
        internal static (string logPath, string dataPath, string childrenGroupsJsonPath) GetClientDataPaths(string clientFilePath)
        {
            string clientDirectory = Path.GetDirectoryName(clientFilePath);
            string logPath = Path.Combine(clientDirectory, "Log");
            string dataPath = Path.Combine(clientDirectory, "Data");
            string childrenGroupsJsonPath = Path.Combine(clientDirectory, "ModulesChildrenGroups.net");

            return (logPath, dataPath, childrenGroupsJsonPath);
        }

        /// <summary>
        /// Turns alternate separators into the platform separator and trims separators at both
        /// ends, so "/Sub/Inner/" and "Sub\Inner" compare equal in the exclusion set.
        /// </summary>
        internal static string NormalizeRelativePath(string relativePath)
        {
            return relativePath
                .Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar)
                .Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        private sealed class CommunityContentUpdate
        {
            public CommunityContentWrapper wrapper;
            public IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH owner;
            public Func<CmmBlockEntity, bool> blockFilter;
            public Func<CmmBtnEntity, bool> existingButtonFilter;
            public Func<CmmBtnEntity, bool> lowerPriorityButtonFilter;
            public Func<CmmBlockViewModel, bool> viewBlockFilter;
            public Func<CmmBtnEntity, bool> existingViewButtonFilter;
            public Func<CmmBtnEntity, bool> lowerPriorityViewButtonFilter;

            /// <summary>
            /// Changes the model list first and then asks the owner to reload community content. An
            /// item without an absolute URL is ignored, and an unknown block id leaves everything
            /// unchanged.
            /// </summary>
            public void UpdateContentModel()
            {
                if (!Uri.IsWellFormedUriString(this.wrapper.content.url, UriKind.Absolute)) return;

                var cmm = new CmmBtnEntity
                {
                    Id = this.wrapper.content.id,
                    Priority = this.wrapper.content.priority,
                    Header = this.wrapper.content.header,
                    Body = this.wrapper.content.content,
                    Button = this.wrapper.content.button,
                    Url = this.wrapper.content.url,
                    ToolTip = this.wrapper.content.tooltip,
                };

                var block = ContentService.CommunityContent.Blocks.FirstOrDefault(candidate => candidate.Id == this.wrapper.blockId);

                if (block == null) return;

                var buttons = block.CmmBtnsEntities;
                var existing = buttons?.FirstOrDefault(button => button.Id == this.wrapper.content.id);

                // An update is applied as a remove and reinsert, so a changed priority moves the
                // button.
                if (existing != null)
                {
                    buttons.Remove(existing);
                }

                // Without access the button stays removed, so the same message serves both update
                // and withdrawal.
                if (this.wrapper.content.access)
                {
                    // Insertion goes before the first button of lower priority, keeping the list
                    // in descending order. For priorities [9, 5, 2], a new 4 goes before 2 and
                    // gives [9, 5, 4, 2]; a new 5 lands after the existing 5.
                    var next = buttons?.FirstOrDefault(button => button.Priority < this.wrapper.content.priority);

                    if (next == null)
                    {
                        buttons?.Add(cmm);
                    }

                    else
                    {
                        var index = buttons.IndexOf(next);
                        buttons.Insert(index, cmm);
                    }
                }

                // The reload runs even when access was false, so a removal is also passed on.
                this.owner.LoadContent(nameof(ContentService.CommunityContent));
            }

            /// <summary>
            /// Applies the same remove and ordered insert to the main window's list, without the
            /// reload that UpdateContentModel triggers.
            /// </summary>
            public void UpdateView()
            {
                if (!Uri.IsWellFormedUriString(this.wrapper.content.url, UriKind.Absolute)) return;
                var cmm = new CmmBtnEntity
                {
                    Id = this.wrapper.content.id,
                    Priority = this.wrapper.content.priority,
                    Header = this.wrapper.content.header,
                    Body = this.wrapper.content.content,
                    Button = this.wrapper.content.button,
                    Url = this.wrapper.content.url,
                    ToolTip = this.wrapper.content.tooltip
                };

                var block = this.owner._mainWindow.AvailableCmmContent.FirstOrDefault(candidate => candidate.Id == this.wrapper.blockId);

                if (block == null) return;

                var buttons = block.CmmBtnsEntities;

                if (buttons != null)
                {
                    var existing = buttons.FirstOrDefault(button => button.Id == this.wrapper.content.id);
                    if (existing != null) buttons.Remove(existing);
                }

                // Without access the matching button has already been removed, and the method
                // stops before inserting.
                if (this.wrapper.content.access)
                {
                }
                else return;

                var next = buttons?.FirstOrDefault(button => button.Priority < this.wrapper.content.priority);

                if (next == null)
                {
                    buttons?.Add(cmm);
                }

                else
                {
                    var index = buttons.IndexOf(next);
                    buttons.Insert(index, cmm);
                }
            }

        }
        /// <summary>
        /// Holds the incoming banner data and the owner that one BannerUpdate uses for both the
        /// model and the view change.
        /// </summary>
        private sealed class BannerUpdateContext
        {
            public Banner banner;
            public IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH owner;
            public Func<BannerEntity, bool> entityFilter;
            public Func<BannerViewModel, bool> viewModelFilter;
        }
        private sealed class BannerUpdate
        {
            public string guid;
            public IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH.BannerUpdateContext context;

            /// <summary>
            /// Banners are matched by banner.id (BannerId), while the stored Id is this update's
            /// guid. With access, default placeholder banners are cleared and the banner replaces
            /// its match in place or goes to the front. Without access, its match is removed.
            /// </summary>
            public void UpdateContentModel()
            {
                if (!Uri.IsWellFormedUriString(this.context.banner.url, UriKind.Absolute)) return;

                var entity = new BannerEntity()
                {
                    Id = this.guid,
                    Url = this.context.banner.url,
                    Image = this.context.banner.image,
                    AlternativeImage = this.context.banner.image_alternative,
                    BannerId = this.context.banner.id
                };

                var banners = ContentService.BannerContent.Banner;
                var existing = banners?.FirstOrDefault(item => item.BannerId == this.context.banner.id);

                if (this.context.banner.access)
                {
                    // ToList takes a snapshot first, so removing items does not change the
                    // collection while it is being enumerated.
                    banners?.Where(item => item.DefaultContent).ToList().ForEach(item => banners.Remove(item));
                }

                if (existing == null)
                {
                    if (this.context.banner.access)
                    {
                        banners?.Insert(0, entity);
                    }
                }
                else
                {
                    if (this.context.banner.access)
                    {
                        var index = banners.IndexOf(existing);
                        banners[index] = entity;
                    }
                    else
                    {
                        banners.Remove(existing);
                    }
                }
            }

            /// <summary>
            /// Also requires an absolute image URL. In the dark theme the alternative image is used
            /// when it is an absolute URL; otherwise the main image is used.
            /// </summary>
            public void UpdateView()
            {
                if (!Uri.IsWellFormedUriString(this.context.banner.url, UriKind.Absolute)) return;

                var bannerViewModel = new BannerViewModel();

                if (!Uri.IsWellFormedUriString(this.context.banner.url, UriKind.Absolute) || !Uri.IsWellFormedUriString(this.context.banner.image, UriKind.Absolute)) return;

                bannerViewModel.Id = this.guid;
                bannerViewModel.Url = new Uri(this.context.banner.url);
                bannerViewModel.BannerId = this.context.banner.id;

                if (SaveReader.Settings.Theme == Theme.Dark)
                {
                    if (string.IsNullOrEmpty(this.context.banner.image_alternative) || !Uri.IsWellFormedUriString(this.context.banner.image_alternative, UriKind.Absolute))
                    {
                        bannerViewModel.UriSource = new Uri(this.context.banner.image);
                    }
                    else { bannerViewModel.UriSource = new Uri(this.context.banner.image_alternative); }
                }
                else { bannerViewModel.UriSource = new Uri(this.context.banner.image); }

                var banners = this.context.owner._mainWindow.Banners;
                var existing = banners?.FirstOrDefault(item => item.BannerId == this.context.banner.id);

                if (this.context.banner.access)
                {
                    banners?.Where(item => item.DefaultContent).ToList().ForEach(item => banners.Remove(item));
                }

                if (existing == null)
                {
                    if (this.context.banner.access)
                    {
                        banners?.Insert(0, bannerViewModel);
                    }
                }
                else
                {
                    if (this.context.banner.access)
                    {
                        var index = banners.IndexOf(existing);
                        banners[index] = bannerViewModel;
                    }
                    else
                    {
                        banners.Remove(existing);
                    }
                }

                // When the view list ends up empty, ContentService.ResetBanners is called so the
                // banner area is not left blank.
                if (banners?.Count == 0)
                {
                    ContentService.ResetBanners();
                }
            }
        }
        private sealed class BroadcastBannerUpdate
        {
            public BroadcastBannerEntity broadcast;
            public IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH owner;

            /// <summary>
            /// A broadcast whose VideoId is already a banner Id is skipped, so repeated notices add
            /// it only once. Image paths are resolved against ContentService.BaseUrl, and BannerId
            /// is fixed at int.MaxValue.
            /// </summary>
            public void AddBroadcast()
            {
                if (ContentService.BannerContent.Banner.Select(y => y.Id).Contains(this.broadcast.VideoId)) return;

                var entity = new BannerEntity
                {
                    Id = this.broadcast.VideoId,
                    Url = this.broadcast.Url,
                    Image = UrlHelper.Combine(ContentService.BaseUrl, this.broadcast.Image),
                    AlternativeImage = UrlHelper.Combine(ContentService.BaseUrl, this.broadcast.AlternativeImage),
                    BannerId = int.MaxValue
                };

                // The model entry goes to the front before rendering. A failed render still leaves
                // this entry in the model.
                ContentService.BannerContent.Banner.Insert(0, entity);
                this.Render(entity);
            }

            /* Converts the input BannerEntity to BannerViewModel and adds it to Banners */
            public void Render(BannerEntity toRender)
            {
                var bannerViewModel = new BannerViewModel();

                // If either URL is not absolute, nothing is added to the view and the call returns
                // without notice.
                if (!Uri.IsWellFormedUriString(toRender.Url, UriKind.Absolute) || !Uri.IsWellFormedUriString(toRender.Image, UriKind.Absolute)) return;

                bannerViewModel.Id = toRender.Id;
                bannerViewModel.Url = new Uri(toRender.Url);
                bannerViewModel.BannerId = toRender.BannerId;
                if (SaveReader.Settings.Theme == Theme.Dark)
                {
                    if (string.IsNullOrEmpty(toRender.AlternativeImage) || !Uri.IsWellFormedUriString(toRender.AlternativeImage, UriKind.Absolute))
                    {
                        bannerViewModel.UriSource = new Uri(toRender.Image);
                    }
                    else { bannerViewModel.UriSource = new Uri(toRender.AlternativeImage); }
                }
                else { bannerViewModel.UriSource = new Uri(toRender.Image); }
                // Inserted at the front without checking for an existing entry with the same Id,
                // so repeat calls add duplicates to the view.
                this.owner._mainWindow.Banners.Insert(0, bannerViewModel);
            }
        }
        private sealed partial class bc
        {
            /// <summary>
            /// Holds a list of signal blocks and the owning instance, in the same shape as the
            /// other nested holders.
            /// </summary>
            public List<SignalBlockEntity> avsig;
            public IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH owner;
        }
    }
}
