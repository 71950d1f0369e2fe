/*
 * Launches a sub-application in its regular, old, beta or alpha build, keeps its view model and
 * overlay in step with the launch, and copies a client's log folders and one file into a target
 * folder. LaunchSubApp uses the _launchingApps set to refuse a second launch of the same app. For
 * beta or alpha it checks a minimal version and may show a download dialog. It then animates a
 * 1.5-second progress bar, starts the process and waits on an event handle until the process
 * exits. ResetLaunchState is the shared teardown that restores the buttons and detaches the dialog
 * from the downloader events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Launcher;
using Launcher.AlphaBetaController;
using Launcher.Models;
using Launcher.Properties;
using Launcher.Updater;
using Launcher.Services;
using Launcher.SubApps;
using ExtensionWPF;
using OverlaySystem.Enums;

namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE
{
	internal partial class IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH : IApplicationFlowController, IOverlayProvider
	{
		/// <summary>
		/// Being async void, callers cannot await it. Only the process start sits inside the try
		/// block, so exceptions from the version check or download steps are not caught here.
		/// </summary>
		private async void LaunchSubApp(SubApp app, bool isOld, bool isBeta, bool isAlpha)
		{
			// HashSet.Add returns false when the app is already in the set, so a repeated request
			// during a launch does nothing at all.
			if (this._launchingApps.Add(app))
			{
				using EventWaitHandle eventWaitStop = new EventWaitHandle(false, EventResetMode.AutoReset);
				DebugLog("LaunchSubApp: UID=" + app.MainInfo.UID + "; Path=" + app.MainInfo.Path);
				if (isOld)
				{
					DebugLog(string.Format("LaunchSubApp: Started OLD Version UID={0}; Path={1}; Path={2}", app.MainInfo.UID, app.MainInfo.OldPath, app.MainInfo.Version));
				}
				else if (isBeta)
				{
					DebugLog(string.Format("LaunchSubApp: Started BETA Version UID={0}; Path={1}; Path={2}", app.MainInfo.UID, app.MainInfo.BetaPath, app.MainInfo.BetaVersion));
				}
				else if (isAlpha)
				{
					DebugLog(string.Format("LaunchSubApp: Started ALPHA Version UID={0}; Path={1}; Path={2}", app.MainInfo.UID, app.MainInfo.AlphaPath, app.MainInfo.AlphaVersion));
				}
				app.ViewModel.IsLaunching = true;
				app.ViewModel.CanLaunch = false;
				app.ViewModel.CanLaunchOld = false;
				app.ViewModel.LaunchProgressPercent = 0.0;
				bool flag = false;
				bool flag2 = false;
				bool flag3 = false;
				DownloadMessageBox download_box = null;
				// For beta or alpha, the need to download is re-checked only when the flag is not
				// already set. For example, a local beta of 1.2 against a minimal version of 1.3
				// sets BetaNeedDownload to true, while a null lookup leaves the flag unchanged.
				if (isBeta || isAlpha)
				{
					if (isBeta && !app.MainInfo.BetaNeedDownload)
					{
						SpecialVersion specialVersion = ContentService.GetSpecialVersion(MigrationApp.CScalp, SpecialVersionType.Beta);
						if (specialVersion != null)
						{
							app.MainInfo.BetaNeedDownload = (app.MainInfo.BetaVersion < specialVersion.MinimalVersion);
						}
					}
					else if (isAlpha && !app.MainInfo.AlphaNeedDownload)
					{
						SpecialVersion specialVersion2 = ContentService.GetSpecialVersion(MigrationApp.CScalp, SpecialVersionType.Alpha);
						if (specialVersion2 != null)
						{
							app.MainInfo.AlphaNeedDownload = (app.MainInfo.AlphaVersion < specialVersion2.MinimalVersion);
						}
					}
					if (flag3)
					{
						app.ViewModel.IsLaunching = false;
						app.ViewModel.CanLaunch = true;
						app.ViewModel.CanLaunchOld = true;
						app.ViewModel.LaunchProgressPercent = 0.0;
						this._launchingApps.Remove(app);
						this.ResetLaunchState(app, download_box, isAlpha, isBeta);
						MessageBox.Show(Resources.lcl_txt_LaunchApp_LaunchError_Message, Resources.lcl_txt_LaunchApp_LaunchError_Caption, MessageBoxButton.OK, MessageBoxImage.Hand);
						return;
					}
					// The dialog result maps to three cases. A cancel sets flag2 and returns
					// quietly. A success with a non-empty path stores that path and reads the
					// version from the downloaded exe. Any other outcome sets flag and shows the
					// install error.
					if (isBeta && app.MainInfo.BetaNeedDownload)
					{
						CancellationTokenSource cts = new CancellationTokenSource();
						download_box = new DownloadMessageBox(DownloadAppType.BetaCS, this.SpecialVersionDownloader, cts);
						DownloadMessageBoxResult downloadMessageBoxResult = download_box.Show(this._mainWindow);
						if (downloadMessageBoxResult.DownloadedCancel)
						{
							flag2 = true;
						}
						else if (downloadMessageBoxResult.SuccessDownloaded && !string.IsNullOrEmpty(downloadMessageBoxResult.PathToDownloadedExe))
						{
							app.MainInfo.BetaNeedDownload = false;
							app.MainInfo.BetaPath = downloadMessageBoxResult.PathToDownloadedExe;
							app.MainInfo.BetaVersion = this.GetApplicationVersionFromPath(downloadMessageBoxResult.PathToDownloadedExe);
						}
						else
						{
							flag = true;
						}
					}
					else if (isAlpha && app.MainInfo.AlphaNeedDownload)
					{
						CancellationTokenSource cts2 = new CancellationTokenSource();
						download_box = new DownloadMessageBox(DownloadAppType.AlphaCS, this.SpecialVersionDownloader, cts2);
						DownloadMessageBoxResult downloadMessageBoxResult2 = download_box.Show(this._mainWindow);
						if (downloadMessageBoxResult2.DownloadedCancel)
						{
							flag2 = true;
						}
						else if (downloadMessageBoxResult2.SuccessDownloaded && !string.IsNullOrEmpty(downloadMessageBoxResult2.PathToDownloadedExe))
						{
							app.MainInfo.AlphaNeedDownload = false;
							app.MainInfo.AlphaPath = downloadMessageBoxResult2.PathToDownloadedExe;
							app.MainInfo.AlphaVersion = this.GetApplicationVersionFromPath(downloadMessageBoxResult2.PathToDownloadedExe);
						}
						else
						{
							flag = true;
						}
					}
					// This block is only reached inside the beta-or-alpha branch, so one of the
					// two caption and message pairs is always chosen before the error box is
					// shown.
					if (flag)
					{
						string text = string.Empty;
						string text2 = string.Empty;
						app.ViewModel.IsLaunching = false;
						app.ViewModel.CanLaunch = true;
						app.ViewModel.CanLaunchOld = true;
						app.ViewModel.LaunchProgressPercent = 0.0;
						this._launchingApps.Remove(app);
						this.ResetLaunchState(app, download_box, isAlpha, isBeta);
						if (isBeta)
						{
							text = Resources.lcl_txt_LaunchApp_Beta_InstallErorr_Caption;
							text2 = Resources.lcl_txt_LaunchApp_Beta_InstallErorr_Message;
						}
						else if (isAlpha)
						{
							text = Resources.lcl_txt_LaunchApp_Alpha_InstallErorr_Caption;
							text2 = Resources.lcl_txt_LaunchApp_Alpha_InstallErorr_Message;
						}
						MessageBox.Show(text2, text, MessageBoxButton.OK, MessageBoxImage.Hand);
						return;
					}
					// On cancel the launch state is rolled back like on error, but no message is
					// shown.
					if (flag2)
					{
						app.ViewModel.IsLaunching = false;
						app.ViewModel.CanLaunch = true;
						app.ViewModel.CanLaunchOld = true;
						app.ViewModel.LaunchProgressPercent = 0.0;
						this._launchingApps.Remove(app);
						this.ResetLaunchState(app, download_box, isAlpha, isBeta);
						return;
					}
				}
				// The bar shows elapsed divided by 1500 ms, updated about every 30 ms; at 750 ms
				// it shows 50. Math.Min caps it because the watch is read again after the loop
				// check and can already be past 1500.
				Stopwatch uiLoaderWatch = new Stopwatch();
				uiLoaderWatch.Restart();
				while (uiLoaderWatch.ElapsedMilliseconds < 1500L)
				{
					app.ViewModel.LaunchProgressPercent = Math.Min(100.0, 100.0 * ((double)uiLoaderWatch.ElapsedMilliseconds / 1500.0));
					await Task.Delay(30);
				}
				uiLoaderWatch.Reset();
				app.ViewModel.LaunchProgressPercent = 100.0;
				try
				{
					string text5 = string.Empty;
					text5 += "/d590debeb119";
					string launcherGuid;
					if (this.TryRegisterOrExtractGuid(out launcherGuid))
					{
						// The launcher id is appended only when TryRegisterOrExtractGuid succeeds, so
						// the argument string may hold just the first switch.
						text5 += " ";
						text5 = text5 + "/LauncherGuid=" + launcherGuid;
					}
					// The exe is chosen in the order old, alpha, beta, falling back to the regular
					// path when all three flags are false.
					string pathToExe = app.MainInfo.Path;
					if (isOld)
					{
						pathToExe = app.MainInfo.OldPath;
					}
					else if (isAlpha)
					{
						pathToExe = app.MainInfo.AlphaPath;
					}
					else if (isBeta)
					{
						pathToExe = app.MainInfo.BetaPath;
					}
					// The delegate is the exit callback. Setting the handle there is what lets the
					// await further down complete once the process ends.
					this.StartProcess(pathToExe, text5, delegate(object s, EventArgs a)
					{
						eventWaitStop.Set();
					});
					app.ViewModel.IsStarted = true;
					// With the terminal started, the launcher does what the settings tab says.
					((IApplicationFlowController)this).ExecuteInMainThread(delegate
					{
						if (_mainWindow.LauncherAction == ActionOnStartUp.MinimizeToTray)
						{
							MimimizeToTray();
						}
						else if (_mainWindow.LauncherAction == ActionOnStartUp.Close)
						{
							Stop();
						}
					});
				}
				catch (Exception ex)
				{
					DebugLog(ex.ToString());
					// A process that did not start sends no exit, so the wait below is released here.
					if (!app.ViewModel.IsStarted)
					{
						eventWaitStop.Set();
					}
				}
				app.ViewModel.CanLaunchOld = true;
				app.ViewModel.CanLaunch = true;
				app.ViewModel.IsLaunching = false;
				// While the process runs, the overlay shows no alert. ResetLaunchState sets
				// ProgramDown once the process has ended.
				app.OverlayContent.Alert = AlertType.None;
				app.OverlayContent.ButtonEnabled = false;
				this._launchingApps.Remove(app);
				// isAppsEmpty records whether no other launch remained in the set at this point.
				// Only then is the overlay progress made visible, and hidden again after this
				// process exits.
				bool isAppsEmpty = false;
				if (this._launchingApps.Count <= 0)
				{
					isAppsEmpty = true;
					((IApplicationFlowController)this).ExecuteInMainThread(delegate
					{
						this._overlayManager.ProgressVisibility = Visibility.Visible;
					});
				}
				// The launch buttons stay disabled for as long as the process runs.
				// ResetLaunchState re-enables them after the wait completes.
				app.ViewModel.CanLaunch = false;
				app.ViewModel.CanLaunchOld = false;
				// Awaits the exit callback passed to StartProcess, or the set made above when it
				// throws, so ResetLaunchState is reached for every launch.
				await eventWaitStop.AsTask();
				this.ResetLaunchState(app, download_box, isAlpha, isBeta);
				if (isAppsEmpty)
				{
					((IApplicationFlowController)this).ExecuteInMainThread(delegate
					{
						this._overlayManager.ProgressVisibility = Visibility.Hidden;
					});
				}
			}
		}

		/// <summary>
		/// Returns the app to its idle state: not started, both launch buttons enabled, ProgramDown
		/// alert and overlay button enabled. The downloader handlers are removed only when a dialog
		/// was created for a beta or alpha launch, so the downloader stops calling into that
		/// dialog.
		/// </summary>
		private void ResetLaunchState(SubApp app, DownloadMessageBox download_box, bool isAlpha, bool isBeta)
		{
			app.ViewModel.IsStarted = false;
			app.ViewModel.CanLaunch = true;
			app.ViewModel.CanLaunchOld = true;
			app.OverlayContent.Alert = AlertType.ProgramDown;
			app.OverlayContent.ButtonEnabled = true;
			if ((isBeta || isAlpha) && download_box != null)
			{
				this.SpecialVersionDownloader.OnDownloadProgress -= download_box.OnDownloadProgressChanged;
				this.SpecialVersionDownloader.OnDownloadComplete -= download_box.OnDownloadComplete;
			}
		}

		/// <summary>
		/// Copies up to three sources into path_logs: Item1 as the Log folder, Item2 as the Data
		/// folder and Item3 as a single file. Any source that does not exist is skipped.
		/// </summary>
		private void CopyClientLogs(ValueTuple<string, string, string> client_paths, string path_logs, HashSet<string> excludedDirectorySet)
		{
			if (Directory.Exists(client_paths.Item1))
			{
				CopyDirectory(client_paths.Item1, Path.Combine(path_logs, "Log"), "Log", excludedDirectorySet);
			}
			if (Directory.Exists(client_paths.Item2))
			{
				CopyDirectory(client_paths.Item2, Path.Combine(path_logs, "Data"), "Data", excludedDirectorySet);
			}
			if (File.Exists(client_paths.Item3))
			{
				// The target folder may not exist yet when neither directory was copied, so it is
				// created before the file copy.
				Directory.CreateDirectory(path_logs);
				// File.Copy is called without overwrite, so it throws if the target file already
				// exists in path_logs.
				File.Copy(client_paths.Item3, Path.Combine(path_logs, "ModulesChildrenGroups.net"));
			}
		}
	}
}
