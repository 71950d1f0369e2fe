/*
 * Finds sub-application executables on disk and in the Windows registry, and keeps a per-user GUID
 * in the registry. It also drives the launcher's main window: restoring it from the tray and
 * hiding it there, building the tray menu, passing overlay requests to the overlay manager, and
 * updating the news-signal and referral lists. TrySearchSubApp and TryRegisterOrExtractGuid both
 * read the registry through TryGetRegistryKey, which turns a missing key or an error into a false
 * result. The signal and referral handlers first check that _mainWindow exists, then make their
 * list edits inside _mainWindow.Execute. The tray click, the restore call and CloseLauncher all go
 * through ApplicationClosingNow to bring the window forward.
 */
using Microsoft.Win32;
using OverlaySystem;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Launcher;
using Launcher.Controls;
using Launcher.Helpers;
using Launcher.SubApps;
using Launcher.Models;
using Launcher.Properties;
using Launcher.Service;
using Launcher.Updater;
using Theme = Launcher.Theme;
using Properties = Launcher.Properties;

namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE
{
    internal partial class IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH : IApplicationFlowController, IOverlayProvider
    {
        /// <summary>
        /// Looks for a sub-application's executable using several strategies. It returns true if
        /// any of them found a file. Only the Subdirectory strategy can set the release, beta and
        /// alpha outputs. The other strategies set only path, foundPathType and isOldPathFound.
        /// </summary>
        private bool TrySearchSubApp(SubApp application, SearchPathType[] searchPathTypes,
            out bool isOldPathFound, out string path, out SearchPathType foundPathType,
            out bool isReleasePathFound, out string releasePath,
            out bool isBetaPathFound, out string betaPath,
            out bool isAlphaPathFound, out string alphaPath)
        {
            // Every out value is reset first, so a caller sees None, null and false for any
            // strategy that finds nothing.
            foundPathType = SearchPathType.None;
            path = null;
            isOldPathFound = false;
            releasePath = null;
            isReleasePathFound = false;
            betaPath = null;
            isBetaPathFound = false;
            alphaPath = null;
            isAlphaPathFound = false;
            var isFound = false;

            // Strategies run in array order. A strategy that finds the file ends the loop with
            // break, and one that finds nothing uses continue to move to the next, so earlier
            // entries take precedence.
            foreach (var searchPathType in searchPathTypes)
            {
                // Each strategy has its own try block. A NotImplementedException for an unhandled
                // UID or strategy, or any I/O or registry error, is logged by the catch below, and
                // the loop moves on to the next strategy.
                try
                {
                    if (searchPathType == SearchPathType.Subdirectory)
                    {
                        // For the first recognized UID, four folders under the current directory
                        // are probed independently. The old-layout folder sets path and
                        // foundPathType, while the release, beta and alpha folders set only their
                        // own outputs.
                        if (application.MainInfo.UID == Settings.Default.CScalp_UID)
                        {
                            var oldPath = Path.Combine(Environment.CurrentDirectory, Settings.Default.CScalpOld_SubdirName, Settings.Default.CScalp_ExeName);
                            if (File.Exists(oldPath))
                            {
                                foundPathType = searchPathType;
                                path = oldPath;
                                isOldPathFound = true;
                                isFound = true;
                            }

                            var newPath = Path.Combine(Environment.CurrentDirectory, Settings.Default.CScalp_SubdirName, Settings.Default.CScalp_ExeName);
                            if (File.Exists(newPath))
                            {
                                releasePath = newPath;
                                isReleasePathFound = true;
                                isFound = true;
                            }

                            var newBetaPath = Path.Combine(Environment.CurrentDirectory, Settings.Default.CScalpBeta_SubdirName, Settings.Default.CScalp_ExeName);
                            if (File.Exists(newBetaPath))
                            {
                                betaPath = newBetaPath;
                                isBetaPathFound = true;
                                isFound = true;
                            }

                            var newAlphaPath = Path.Combine(Environment.CurrentDirectory, Settings.Default.CScalpAlpha_SubdirName, Settings.Default.CScalp_ExeName);
                            if (File.Exists(newAlphaPath))
                            {
                                alphaPath = newAlphaPath;
                                isAlphaPathFound = true;
                                isFound = true;
                            }

                            // Example: if only the beta folder holds the executable, isFound is
                            // true and the loop stops. Yet path stays null and foundPathType stays
                            // None, so betaPath carries the result.
                            if (!isFound)
                            {
                                continue;
                            }

                            break;
                        }

                        // For the second UID only old and release folders are probed. The layout
                        // matches the one above but is built by joining strings with backslashes.
                        if (application.MainInfo.UID == Settings.Default.BeldaRex_UID)
                        {
                            var oldPath = Environment.CurrentDirectory + "\\" + Settings.Default.BeldaRexOld_SubdirName + "\\" + Settings.Default.BeldaRex_ExeName;
                            if (File.Exists(oldPath))
                            {
                                foundPathType = searchPathType;
                                path = oldPath;
                                isOldPathFound = true;
                                isFound = true;
                            }

                            var newPath = Environment.CurrentDirectory + "\\" + Settings.Default.BeldaRex_SubdirName + "\\" + Settings.Default.BeldaRex_ExeName;
                            // If the release folder is missing, the loop continues even when the
                            // old folder matched, so a later strategy can still overwrite path and
                            // foundPathType.
                            if (!File.Exists(newPath))
                            {
                                continue;
                            }

                            releasePath = newPath;
                            isReleasePathFound = true;
                            isFound = true;
                            break;
                        }

                        throw new NotImplementedException("Application type is not implemented");
                    }
                    else if (searchPathType == SearchPathType.CurrentDirectory)
                    {
                        // Looks for the executable directly in the current directory with no
                        // subfolder; a hit is reported as an old-style path.
                        string exePath;
                        if (application.MainInfo.UID == Settings.Default.CScalp_UID)
                        {
                            exePath = Path.Combine(Environment.CurrentDirectory, Settings.Default.CScalp_ExeName);
                            if (!File.Exists(exePath))
                            {
                                continue;
                            }

                            path = exePath;
                            foundPathType = searchPathType;
                            isOldPathFound = true;
                            isFound = true;
                            break;
                        }

                        if (application.MainInfo.UID == Settings.Default.BeldaRex_UID)
                        {
                            exePath = Path.Combine(Environment.CurrentDirectory, Settings.Default.BeldaRex_ExeName);
                            if (!File.Exists(exePath))
                            {
                                continue;
                            }

                            path = exePath;
                            foundPathType = searchPathType;
                            isOldPathFound = true;
                            isFound = true;
                            break;
                        }

                        throw new NotImplementedException("Application type is not implemented");
                    }
                    else if (searchPathType == SearchPathType.Registry)
                    {
                        // Reads the full executable path from a per-user Active_Path value. The
                        // value must name an existing file, or the strategy is skipped.
                        var regKey = Registry.CurrentUser;
                        string regSubkey;
                        const string activePathKey = "Active_Path";
                        string activePath;
                        if (application.MainInfo.UID == Settings.Default.CScalp_UID)
                        {
                            regSubkey = "SOFTWARE\\GardeTia\\CScalp";
                            if (!TryGetRegistryKey(regKey, regSubkey, activePathKey, out activePath) || !File.Exists(activePath))
                            {
                                continue;
                            }

                            path = activePath;
                            foundPathType = searchPathType;
                            isOldPathFound = true;
                            isFound = true;
                            break;
                        }

                        if (application.MainInfo.UID == Settings.Default.BeldaRex_UID)
                        {
                            regSubkey = "SOFTWARE\\GardeTia\\BeldaRex";
                            if (!TryGetRegistryKey(regKey, regSubkey, activePathKey, out activePath) || !File.Exists(activePath))
                            {
                                continue;
                            }

                            path = activePath;
                            foundPathType = searchPathType;
                            isOldPathFound = true;
                            isFound = true;
                            break;
                        }

                        throw new NotImplementedException("Application type is not implemented");
                    }
                    else if (searchPathType == SearchPathType.Uninstall)
                    {
                        // Reads InstallLocation from the machine-wide Uninstall entries, trying
                        // the WOW6432Node view before the native view.
                        var regKey = Registry.LocalMachine;
                        const string uninstallWow64Subkey = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                        const string uninstallSubkey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                        const string installLocationKey = "InstallLocation";
                        string installLocation;
                        string exePath;
                        if (application.MainInfo.UID == Settings.Default.CScalp_UID)
                        {
                            // The && chain short-circuits, so the first lookup that succeeds wins
                            // and its installLocation is kept. The strategy continues only when
                            // all four lookups fail.
                            if (!TryGetRegistryKey(regKey, uninstallWow64Subkey + "\\CScalp_is1", installLocationKey, out installLocation)
                                && !TryGetRegistryKey(regKey, uninstallSubkey + "\\CScalp_is1", installLocationKey, out installLocation)
                                && !TryGetRegistryKey(regKey, uninstallWow64Subkey + "\\CryptoScalp_is1", installLocationKey, out installLocation)
                                && !TryGetRegistryKey(regKey, uninstallSubkey + "\\CryptoScalp_is1", installLocationKey, out installLocation))
                            {
                                continue;
                            }

                            // InstallLocation holds a folder, so the executable name is appended
                            // and the result is checked on disk.
                            exePath = Path.Combine(installLocation, Settings.Default.CScalp_ExeName);
                            if (!File.Exists(exePath))
                            {
                                continue;
                            }

                            path = exePath;
                            foundPathType = searchPathType;
                            isOldPathFound = true;
                            isFound = true;
                            break;
                        }

                        if (application.MainInfo.UID == Settings.Default.BeldaRex_UID)
                        {
                            if (!TryGetRegistryKey(regKey, uninstallWow64Subkey + "\\Привод Бондаря_is1", installLocationKey, out installLocation)
                                && !TryGetRegistryKey(regKey, uninstallSubkey + "\\Привод Бондаря_is1", installLocationKey, out installLocation))
                            {
                                continue;
                            }

                            exePath = Path.Combine(installLocation, Settings.Default.BeldaRex_ExeName);
                            if (!File.Exists(exePath))
                            {
                                continue;
                            }

                            path = exePath;
                            foundPathType = searchPathType;
                            isOldPathFound = true;
                            isFound = true;
                            break;
                        }

                        throw new NotImplementedException("Application type is not implemented");
                    }
                    else
                    {
                        throw new NotImplementedException("SearchPathType is not implemented");
                    }
                }
                catch (Exception ex)
                {
                    DebugLog(ex.ToString());
                }
            }

            // One log line per search records the UID, the winning strategy and the path. When
            // nothing matched, or only release, beta or alpha folders matched, it shows None and
            // an empty path.
            DebugLog(string.Format("TrySearchSubApp: {0}; PathType={1}; Path={2}",
                application.MainInfo.UID, foundPathType, path));
            return isFound;
        }

        /// <summary>
        /// Opens subKey under root and reads valueName as a string, returning false when the key or
        /// value is absent. value starts as an empty string and stays empty on every false result,
        /// including a non-string value whose cast throws and is logged.
        /// </summary>
        private bool TryGetRegistryKey(RegistryKey root, string subKey, string valueName, out string value)
        {
            value = string.Empty;
            try
            {
                // The using declaration disposes the opened key when the try block ends. key is
                // null when the subkey does not exist, and the null-conditional then yields a null
                // regValue.
                using var key = root.OpenSubKey(subKey);
                var regValue = key?.GetValue(valueName);
                if (regValue != null)
                {
                    value = (string)regValue;
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugLog(ex.ToString());
            }

            return false;
        }

        private void InitTrayMenu()
        {
            // Clicking the tray icon restores the main window through
            // OpenLauncherFromTryIconByClick.
            TrayNotifier.Instance.OnClick += OpenLauncherFromTryIconByClick;
            // Menu entries get indices 0 to 5 in display order, and LineBreate adds separators
            // before the tray and exit entries.
            TrayNotifier.Instance.AddStrips(0, Resources.lcl_txt_Tray_StartCS, OnPrimaryLaunchRequested);
            TrayNotifier.Instance.AddStrips(1, Resources.lcl_txt_Tray_StartPB, OnSecondaryLaunchRequested);
            // Both link entries pass URLs from localized resources to
            // HyperlinkHelper.StartUriProccess.
            TrayNotifier.Instance.AddStrips(2, Resources.lcl_txt_Tray_OpenDiary,
                (sender, arg) => { HyperlinkHelper.StartUriProccess(Resources.lcl_txt_Tray_Diary_Url); });
            TrayNotifier.Instance.AddStrips(3, Resources.lcl_txt_Tray_OpenCourse,
                (sender, arg) => { HyperlinkHelper.StartUriProccess(Resources.lcl_txt_Tray_Course_Url); });
            TrayNotifier.Instance.LineBreate();
            TrayNotifier.Instance.AddStrips(4, Resources.lcl_txt_Tray_OutTray, OnActionRequested);
            TrayNotifier.Instance.LineBreate();
            TrayNotifier.Instance.AddStrips(5, Resources.lcl_txt_Tray_Close, OnExitRequested);
        }

        /// <summary>
        /// The explicit accessors store subscribers in the _overlaysClosed delegate field, which
        /// UpdateStatusServices invokes.
        /// </summary>
        public event OnOverlaysClosedHandler OnOverlaysClosed
        {
            add { _overlaysClosed += value; }
            remove { _overlaysClosed -= value; }
        }

        /// <summary>
        /// Overloads that take a caller-supplied parent element pass false as the third argument to
        /// the overlay manager; the ones that draw over _mainWindow pass true.
        /// </summary>
        public void DrawOverlay(FrameworkElement content, string name, IOverlaySettings settings)
        {
            _overlayManager.DrawOverlay(content, name, false, settings);
        }

        public void DrawOverlay(FrameworkElement outterElement, object content)
        {
            _overlayManager.DrawOverlay(outterElement, content, false, null);
        }

        public void DrawOverlay(object content)
        {
            _overlayManager.DrawOverlay(_mainWindow, content, true, null);
        }

        public void DrawOverlayWithSettings(object content, IOverlaySettings settings)
        {
            _overlayManager.DrawOverlay(_mainWindow, content, true, settings);
        }

        public void DrawCenterOverlay(string name, IOverlaySettings settings)
        {
            _overlayManager.DrawOverlay(_mainWindow, name, true, settings);
        }

        public void DrawOverlay(FrameworkElement parentContol, string name)
        {
            _overlayManager.DrawOverlay(parentContol, name, false, null);
        }

        public void CloseAll()
        {
            _overlayManager.CloseAll();
        }

        /// <summary>
        /// The obj argument is ignored. The call only notifies OnOverlaysClosed subscribers, with
        /// this instance as the sender.
        /// </summary>
        private void UpdateStatusServices(object obj)
        {
            _overlaysClosed?.Invoke(this);
        }

        /// <summary>
        /// Calls ApplicationClosingNow, which shows and brings forward the main window; no window
        /// or process is closed here.
        /// </summary>
        public void CloseLauncher()
        {
            ApplicationClosingNow();
        }

        /// <summary>
        /// Hides the window, sets it to Minimized, then calls TrayNotifier.Instance.InTray.
        /// ApplicationClosingNow undoes both states, since it checks for either Minimized or
        /// Hidden.
        /// </summary>
        public void MimimizeToTray()
        {
            _mainWindow.Hide();
            _mainWindow.WindowState = WindowState.Minimized;
            TrayNotifier.Instance.InTray();
        }

        /// <summary>
        /// Restoring shares ApplicationClosingNow with the tray-icon click, so both follow the same
        /// show-and-activate steps.
        /// </summary>
        public void RestoreFromTray()
        {
            ApplicationClosingNow();
        }

        private void OpenLauncherFromTryIconByClick()
        {
            ApplicationClosingNow();
        }

        private void ApplicationClosingNow()
        {
            // Show is needed for a hidden window and the WindowState reset for a minimized one. A
            // window that is already visible and not minimized skips both steps.
            if (_mainWindow.WindowState == WindowState.Minimized
                || _mainWindow.Visibility == Visibility.Hidden)
            {
                _mainWindow.Show();
                _mainWindow.WindowState = WindowState.Normal;
            }

            _mainWindow.Activate();
            // Setting Topmost on and then off lifts the window above other windows once and
            // returns it to normal stacking, so it does not stay pinned on top.
            _mainWindow.Topmost = true;
            _mainWindow.Topmost = false;
            _mainWindow.Focus();
        }

        public string GetFileTitleFromVersion(string path)
        {
            var ver = FileVersionInfo.GetVersionInfo(path);
            return $"v{ver.FileVersion}";
        }

        public Version GetApplicationVersionFromPath(string path)
        {
            // The Version constructor throws when FileVersion is null or not in
            // major.minor[.build[.revision]] form, and no exception is caught here.
            return new Version(FileVersionInfo.GetVersionInfo(path).FileVersion);
        }

        /// <summary>
        /// Reads a per-user GUID from the launcher's registry subkey, and creates and saves a new
        /// one when the value is missing or blank, so later runs reuse the same identifier. Returns
        /// true when a GUID was read or stored, and false after a logged exception; in that case
        /// guid may hold a generated value that was not saved.
        /// </summary>
        internal bool TryRegisterOrExtractGuid(out string guid)
        {
            guid = null;
            try
            {
                var regKey = Registry.CurrentUser;
                var regSubkey = Properties.Settings.Default.Launcher_RegistrySubkey;
                const string guidKey = "AppGuid";
                if (!TryGetRegistryKey(regKey, regSubkey, guidKey, out guid)
                    || string.IsNullOrWhiteSpace(guid))
                {
                    guid = Guid.NewGuid().ToString();
                    // CreateSubKey opens the subkey for writing whether or not it already exists.
                    using var createdKey = Registry.CurrentUser.CreateSubKey(regSubkey);
                    createdKey.SetValue(guidKey, guid);
                    DebugLog("App GUID is created: " + guid);
                }

                return true;
            }
            catch (Exception ex)
            {
                DebugLog(ex.ToString());
            }

            return false;
        }

        public void UpdateCultureIfExisting(CultureInfo newCultureInfo)
        {
            // The user must confirm the change; answering No leaves the culture as it is.
            var result = MessageBoxCustom.Show(Resources.lcl_txt_ChangeLanguage, Resources.lcl_txt_Launcher_Title,
                MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (result == MessageBoxResult.Yes)
            {
                var app = (App)App.Current;
                if (app.TryChangeCulture(newCultureInfo))
                {
                    // _started is cleared before RestartNow, so any later confirmed change in this
                    // instance switches the culture without calling RestartNow again.
                    if (_started)
                    {
                        _started = false;
                        DebugLog("Change culture");
                        app.RestartNow();
                    }
                }
                else
                {
                    MessageBoxCustom.Show(Resources.lcl_txt_ChangeLanguage_Error, Resources.lcl_txt_Launcher_Title,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // On No, the current UI culture is raised through FlowChanged, so subscribers
                // receive the culture that remains in effect.
                var currentCulture = Thread.CurrentThread.CurrentUICulture;
                FlowChanged?.Invoke(currentCulture);
            }
        }

        private void DisplayNews(RealTimeSignalEntity realTimeSignalEntity)
        {
            // Signals that arrive before the main window exists are dropped.
            if (_mainWindow == null)
            {
                return;
            }

            _mainWindow.Execute(() =>
            {
                // new Uri throws for a relative or malformed Url. Any side other than short is
                // shown as an upward signal.
                var newSignalModel = new RealTimeSignalViewModel()
                {
                    Uri = new Uri(realTimeSignalEntity.Url),
                    Symbol = realTimeSignalEntity.Symbol,
                    Created = realTimeSignalEntity.Created,
                    IsUpSide = realTimeSignalEntity.Side != SignalSide.@short
                };

                if (!_mainWindow.IsSignalsAvailable)
                {
                    _mainWindow.IsSignalsAvailable = true;
                }

                _mainWindow.RealTimeSignals.Add(newSignalModel);
                // Keeps only the seven newest signals by trimming from the front: with 9 items,
                // count is 2 and the two oldest are removed.
                if (_mainWindow.RealTimeSignals.Count > 7)
                {
                    var count = _mainWindow.RealTimeSignals.Count - 7;
                    for (var i = 0; i < count; i++)
                    {
                        _mainWindow.RealTimeSignals.RemoveAt(0);
                    }
                }
            });
        }

        private void DisplayReferralProgram(ReferralProgram program)
        {
            if (_mainWindow == null)
            {
                return;
            }

            _mainWindow.Execute(() =>
            {
                // A program without an absolute, well-formed URL is ignored, so an existing entry
                // with the same id stays in the list.
                if (!Uri.IsWellFormedUriString(program.url, UriKind.Absolute))
                {
                    return;
                }

                // When image_alt is null, the dark theme reuses the light image.
                var newReferralModel = new ReferralProgramViewModel()
                {
                    Id = program.id,
                    Priority = program.priority,
                    Text = program.text,
                    Url = program.url,
                    LightImageUrl = program.image,
                    DarkImageUrl = program.image_alt ?? program.image,
                };

                // The image that matches the saved theme is chosen when the view model is created.
                if (SaveReader.Settings.Theme == Theme.Dark)
                {
                    newReferralModel.SetDarkTheme();
                }
                else
                {
                    newReferralModel.SetLightTheme();
                }

                var programs = _mainWindow.AvailableReferralProgramsContent;

                // Any existing entry with the same id is removed first. An update therefore
                // replaces it, and a program with access false is simply taken out.
                var foundedProgram = programs?.FirstOrDefault(x => x.Id == program.id);

                if (foundedProgram != null)
                {
                    programs.Remove(foundedProgram);
                }

                if (program.access)
                {
                    // Once a real program is shown, every placeholder entry marked DefaultContent
                    // is removed. ToList copies them first, so the collection is not changed while
                    // it is being enumerated.
                    programs?.Where(x => x.DefaultContent).ToList().ForEach(x => programs.Remove(x));

                    // Inserting before the first entry with a lower priority keeps the list in
                    // descending order. With priorities 5, 3, 1, a new 4 goes in at index 1,
                    // giving 5, 4, 3, 1. Equal priorities go after existing ones, and a new lowest
                    // priority is appended.
                    var referralWithLowerPriority = programs?.FirstOrDefault(x => x.Priority < program.priority);
                    if (referralWithLowerPriority == null)
                    {
                        programs?.Add(newReferralModel);
                    }
                    else
                    {
                        var indexOfReferralWithLowerPriority = programs.IndexOf(referralWithLowerPriority);
                        programs.Insert(indexOfReferralWithLowerPriority, newReferralModel);
                    }
                }

                // ReferralProgramControl.ChangeHeighht runs only when no programs remain. A null
                // collection skips it, because a null count does not equal 0.
                if (programs?.Count == 0)
                {
                    ReferralProgramControl.ChangeHeighht();
                }
            });
        }

        private void HideReferralProgram(ReferralProgram program)
        {
            if (_mainWindow == null)
            {
                return;
            }

            _mainWindow.Execute(() =>
            {
                // Removes the entry by id only. Priorities and placeholder entries are left as
                // they are, and the same empty-list rule as in DisplayReferralProgram applies.
                var programs = _mainWindow.AvailableReferralProgramsContent;

                var foundedReferral = programs?.FirstOrDefault(x => x.Id == program.id);

                if (foundedReferral != null)
                {
                    programs.Remove(foundedReferral);
                }

                if (programs?.Count == 0)
                {
                    ReferralProgramControl.ChangeHeighht();
                }
            });
        }
    }
}
