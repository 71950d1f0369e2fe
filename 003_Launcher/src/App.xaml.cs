/*
 * Runs the launcher's application lifecycle. The constructor installs a last-chance crash handler
 * and repairs a broken per-user settings file before anything reads settings. OnStartup then
 * either wipes user settings and quits, or applies the saved UI culture, claims a named
 * single-instance mutex and hands control to an IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH built from
 * the command-line arguments. A second copy only signals a named event and exits, and the first
 * copy turns each signal into a restore-from-tray call on the UI thread. Every shutdown path
 * releases the mutex so a later copy can claim it.
 */
using Launcher.Models;
using Launcher.Properties;
using Launcher.Service;
using Launcher.Updater;
using Launcher.Metadata;
using OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Win32;
using Newtonsoft.Json;
using OverlaySystem;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using AppConfig = System.Configuration.Configuration;
using Drawing = System.Drawing;

namespace Launcher
{
    /// <summary>
    /// JSON body of the launch report; the attributes fix the wire names, so renaming the C#
    /// properties does not change what the server receives.
    /// </summary>
    public class LaunchPayload
    {
        [JsonProperty("mark")]
        public string Mark { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("version")]
        public string Version { get; set; }
        /// <summary>
        /// A long is needed because Unix millisecond values are far beyond Int32.MaxValue (about
        /// 2.1 billion).
        /// </summary>
        [JsonProperty("nonce")]
        public long Nonce { get; set; }
    }

    public partial class App : Application
    {
        #region Constants

        /// <summary>
        /// Every running copy opens the mutex by this name, and a name without a "Global\" prefix
        /// lives in the session namespace, so detection works per user session.
        /// </summary>
        private readonly string MutexName = "ElsaRex_Mutex";

        #endregion

        #region Fields

        /// <summary>
        /// Held from CheckMutex until ReleaseMutex, which sets it back to null so that later
        /// release calls do nothing.
        /// </summary>
        private Mutex _instanceMutex;
        /// <summary>
        /// Named auto-reset event: each Set wakes exactly one waiter once, so one second launch
        /// causes one restore.
        /// </summary>
        private EventWaitHandle _launchEvent;
        /// <summary>
        /// Resolved against the working directory at construction, not the executable's folder, so
        /// starting from another directory reads a different file.
        /// </summary>
        private string globalCfgPath = Path.Combine(Environment.CurrentDirectory, "globcfg.net");
        /// <summary>
        /// Filled by LoadCultures; it stays empty if the configured list cannot be parsed.
        /// </summary>
        private readonly List<System.Globalization.CultureInfo> m_availableCultures = new List<System.Globalization.CultureInfo>();
        /// <summary>
        /// Assigned only when this copy owns the mutex, so it is null for a second copy and OnExit
        /// uses a null check.
        /// </summary>
        private IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH m_logic;

        #endregion

        #region Constuctor

        public App()
        {
            // Hooked first so that a crash inside CheckSettings below is still logged. With
            // OnExplicitShutdown, closing or hiding windows never ends the process; only Shutdown
            // calls do.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            CheckSettings(out var reset);
        }

        public IReadOnlyList<System.Globalization.CultureInfo> AvailableCultures => m_availableCultures;


        #endregion

        #region Overrides

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            bool bResetSettings = false;
            // Any argument equal to the reset argument sets the flag; its position and repeats do
            // not matter.
            for (int i = 0; i != e.Args.Length; ++i)
            {
                if (e.Args[i] == Settings.Default.StartArg_ResetSettings)
                    bResetSettings = true;
            }

            // This path runs before the mutex check, so it works even while another copy is
            // running. A failed delete is ignored and the app still exits.
            if (bResetSettings)
            {
                System.Configuration.Configuration configFile;
                try
                {
                    configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                    File.Delete(configFile.FilePath);
                }
                catch (Exception) { }

                Shutdown();
                return;
            }

            // Set before the tray is initialized, so the tray title resource below is already read
            // in the saved culture.
            LoadCultures();

            TrayNotifier.Instance.Initialize(10000, Launcher.Properties.Resources.lcl_txt_Launcher_Title, new Icon(GetResourceStream(new Uri("pack://application:,,,/Resources/ico_fsrlogo_48w.ico")).Stream));
            // Created or opened before the mutex check so that a second copy can signal the copy
            // that owns the mutex.
            _launchEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "ElsaRex_Event");
            // Not owning the mutex means another copy runs; it is woken to restore itself and this
            // copy quits. OnExit still runs, and its release attempt fails quietly because this
            // copy never owned the mutex.
            if (!CheckMutex())
            {
                _launchEvent.Set();
                Shutdown();
                return;
            }

            IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH logic = new IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH(e.Args);
            m_logic = logic;
            try
            {
                // The launch report runs on a pool task so a slow or unreachable server never
                // delays startup; failures only reach the log.
                Action a = new Action(() =>
                {
                    var l_url = Settings.Default.LaunchReport_Url;
                    string fsrm = string.Empty;
                    // The bool result is ignored, so the report is posted with whatever value the
                    // out parameter holds.
                    logic.TryRegisterOrExtractGuid(out fsrm);
                    string l_type = "lc";
                    var l_version = AssemblyInfo.GetFileVersion();

                    try
                    {
                        var l_hresult = this.GetLaunchPayload(l_url, fsrm, l_type, l_version);
                        // Empty or whitespace-only replies are not logged.
                        if (!string.IsNullOrWhiteSpace(l_hresult))
                        {
                            logic.LogMessage(this, $"LaunchPayload: {l_hresult}");
                        }
                    }
                    catch (Exception ex)
                    {
                        logic.LogMessage(this, $"LaunchPayload: {ex}");
                    }


                });
                Task.Run(a);
                // WaitOne blocks without a timeout and returns true for each signal, so this loop
                // occupies a pool thread for the life of the process. BeginInvoke moves each
                // restore onto the UI dispatcher thread.
                Task.Factory.StartNew(() =>
                {
                    while (_launchEvent.WaitOne())
                    {
                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            logic.RestoreFromTray();
                        }));
                    }
                });
                // The controller is registered before Start so it is already in place when Start
                // runs.
                OverlayService.SetController(logic);
                logic.Start();
            }
            catch (Exception ex)
            {
                // Failures from setup or Start are logged and not rethrown.
                logic.LogMessage(this, ex.ToString());
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The mutex is released first, so a new copy can start while the rest of shutdown
            // runs.
            ReleaseMutex();
            TrayNotifier.Instance.Dispose();
            base.OnExit(e);
            // base.OnExit has run the Exit handlers, which log too; the launcher's logs close last.
            m_logic?.ErrorHelper.Close();
        }

        #endregion

        #region Methods

        public void RestartNow()
        {
            // Releasing before the new process starts matters: otherwise the new copy would find
            // the mutex held, signal this one and quit. The new process is started from the same
            // executable path without the original arguments.
            ReleaseMutex();
            //Memory cleanup
            MemoryCleanup.CostilCleanup();
            Process.Start(Environment.ProcessPath);
            Current.Shutdown();
        }

        /// <summary>
        /// Appends the crash to Log\UnhandledEx.txt beside the assembly, offers a support mail and
        /// a log archive, then kills the process so no further handlers or shutdown code run.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception ex = (Exception)e.ExceptionObject;

                string logDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Log");
                string fileName = "UnhandledEx.txt";
                string content = "[" + DateTime.Now.ToString() + "]";
                string newLine = "\r\n";
                content += newLine;

                content += "Exception=" + ex.ToString() + ";";
                content += newLine;

                content += "InnerException=" + ex.InnerException?.ToString() + ";";
                content += newLine;
                content += newLine;

                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }

                // OpenOrCreate followed by the seek to the end below makes each crash an append;
                // FileShare.ReadWrite lets other handles to the file stay open.
                FileStream fileStream = new FileStream(logDir + "\\" + fileName,
                FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

                // On .NET Core and later, windows-1251 is only available after this provider is
                // registered; without it GetEncoding throws.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                StreamWriter writer = new StreamWriter(fileStream, System.Text.Encoding.GetEncoding("windows-1251"));
                writer.BaseStream.Seek(0, SeekOrigin.End);
                writer.Write(content);
                writer.Flush();
                writer.Close();
                fileStream.Close();

                TrayNotifier.Instance.Show(Launcher.Properties.Resources.lcl_txt_UnhandledException);
            }
            catch (Exception) { }

            try
            {
                // Defaulting to OK means that if the box cannot be shown, the mail and archive
                // steps still run.
                MessageBoxResult result = MessageBoxResult.OK;
                try
                {
                    result = MessageBox.Show(Launcher.Properties.Resources.lcl_txt_UnhandledException_Error, Launcher.Properties.Resources.lcl_txt_MessageBox_Error_Title, MessageBoxButton.OKCancel, MessageBoxImage.Error);
                }
                catch // in case when MessageBox instantiating in error caused by UnhandledException occured before application running
                {
                    result = MessageBoxResult.OK;
                }
                if (result == MessageBoxResult.OK)
                {
                    Process.Start(new ProcessStartInfo() { FileName = "mailto:support@vendor.example", UseShellExecute = true });
                    Thread.Sleep(500);
                    string launcherExeLocation = Assembly.GetExecutingAssembly().Location;
                    bool bUpdateAttemp = IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH.ZipLogsAndOpenArchiveLocation(launcherExeLocation, "launcher", null, null, CompressionLevel.Optimal, null, null, null);
                    // When archiving reports false, the Log folder is opened in the shell instead.
                    if (!bUpdateAttemp)
                    {
                        Process.Start(new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(launcherExeLocation), "Log")) { UseShellExecute = true });
                    }
                }
            }
            catch { }

            ReleaseMutex();
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Writes the culture name, for example "de-DE", into the UICulture.Name attribute. It only
        /// takes effect at the next start, when LoadCultures reads it. A missing file, element or
        /// attribute throws inside the try, and the method returns false.
        /// </summary>
        public bool TryChangeCulture(System.Globalization.CultureInfo culture)
        {
            try
            {
                var appConfig = new XmlDocument();
                appConfig.Load(globalCfgPath);
                appConfig["Root"]["CultureInfo"].Attributes["UICulture.Name"].Value = culture.Name;
                appConfig.Save(globalCfgPath);
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }

        private void LoadCultures()
        {
            System.Globalization.CultureInfo culture_info;
            try
            {
                // A list such as "en-US;ru-RU" gives two cultures. An unknown name throws
                // CultureNotFoundException and abandons the whole loop before the clear below, so
                // the previous list is kept.
                var all_cultures = Settings.Default.AvailableCulturesToSwitch.Split(';');
                var cultures = new List<System.Globalization.CultureInfo>();
                foreach (var culture in all_cultures)
                {
                    var cult = System.Globalization.CultureInfo.GetCultureInfo(culture);
                    if (cult != null)
                        cultures.Add(cult);
                }
                m_availableCultures.Clear();
                m_availableCultures.AddRange(cultures);
            }
            catch (Exception) { }

            // If the file or attribute is missing, culture_info stays null and the thread keeps
            // the system's UI culture.
            culture_info = null;
            try
            {
                var appConfig = new XmlDocument();
                appConfig.Load(globalCfgPath);
                culture_info = System.Globalization.CultureInfo.GetCultureInfo(appConfig["Root"]["CultureInfo"].Attributes["UICulture.Name"].Value);
            }
            catch (Exception) { }

            if (culture_info != null)
            {
                Thread.CurrentThread.CurrentUICulture = culture_info;
                // Also setting the default makes threads created later start in the chosen
                // culture.
                System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture_info;
            }
        }

        public bool CheckMutex()
        {
            bool isInstanceOpenInThisCultureFile;
            // With initiallyOwned true, ownership is granted only when the mutex is newly created;
            // if it already exists, the out value is false and this thread does not own it.
            _instanceMutex = new Mutex(true, MutexName, out isInstanceOpenInThisCultureFile);
            return isInstanceOpenInThisCultureFile;
        }

        private void ReleaseMutex()
        {
            if (_instanceMutex == null) { return; }
            try
            {
                // ReleaseMutex throws unless the calling thread owns the mutex, for example when
                // called from the crash handler's thread or by a second copy; the exception is
                // swallowed and the handle is still disposed.
                _instanceMutex.ReleaseMutex();
            }
            catch (Exception) { }
            finally
            {
                _instanceMutex.Dispose();
                _instanceMutex = null;
            }
        }

        /// <summary>
        /// Posts synchronously on the calling thread and returns the response body. The caller
        /// catches any exception.
        /// </summary>
        private string GetLaunchPayload(string url, string fsrm, string type, Version version)
        {
            RestClient l_client = new RestClient(url);
            var l_request = new RestRequest(Method.POST);
            // The nonce is the current UTC time in Unix milliseconds, so each request body differs
            // even when mark, type and version repeat.
            // Serialized by Newtonsoft so the body carries the [JsonProperty] names (mark, type, ...).
            l_request.AddParameter("application/json", JsonConvert.SerializeObject(new LaunchPayload() { Mark = fsrm, Type = type, Version = version.ToString(), Nonce = DateTime.UtcNow.ToUnixMilliseconds() }), ParameterType.RequestBody);
            IRestResponse l_response = l_client.Execute(l_request);
            return l_response.Content;
        }

        /// <summary>
        /// https://stackoverflow.com/questions/2078794/c-sharp-settings-corrupted-how-to-reset-in-app-config-reliably
        /// If the user settings file is corrupted, it is removed so that no exception is raised and a new file can be created.
        /// Sometimes the file will not be deleted if it is accessed immediately, so a file watcher 
        /// is used to make sure it was deleted before advancing further.
        /// Next, since the file was deleted, the settings are upgraded so that this process 
        /// is not repeated over and over again.
        /// </summary>
        /// <param name="bReset"></param>
        private void CheckSettings(out bool bReset)
        {
            // fn holds the file to delete: the user config path by default, cleared when the
            // userSettings group is declared, or the file named by a parse error.
            bReset = false;
            string fn = string.Empty;
            try {
                AppConfig configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                fn = configFile.FilePath;
                ConfigurationSectionGroup section = configFile.SectionGroups.Get("userSettings");
                if (section != null && section.IsDeclared)
                    fn = null;
            }
            catch (ConfigurationErrorsException ex)
            {
                // A parse error usually names the broken file on the exception itself, or
                // otherwise on a nested ConfigurationErrorsException.
                if (!string.IsNullOrEmpty(ex.Filename))
                    fn = ex.Filename;
                else
                {
                    ConfigurationErrorsException inner = ex.InnerException as ConfigurationErrorsException;
                    if (inner != null && !string.IsNullOrEmpty(inner.Filename))
                        fn = inner.Filename;
                }
            }
            catch (ArgumentException)
            {
              
                System.Console.WriteLine("CheckSettings - Argument exception");
            }
            catch (System.SystemException)
            {
                System.Console.WriteLine("CheckSettings - System exception");
            }
            finally
            {
                // The check runs in finally so deletion happens both after a parse error and when
                // the userSettings group is not declared.
                if (!string.IsNullOrEmpty(fn) && File.Exists(fn))
                {
                    var info = new FileInfo(fn);
                    // set up the file watcher
                    var fileSystemWatcher = new FileSystemWatcher(info.Directory.FullName, info.Name);
                    // delete the file
                    File.Delete(fn);
                    // we deleted stuff, we should reset
                    bReset = true;
                    // wait for changes if needed
                    if (File.Exists(fn))
                        fileSystemWatcher.WaitForChanged(WatcherChangeTypes.Deleted);
                    // Finally - even though we deleted the file, we still have in-memory stuff to save.
                // We want to restore in-memory stuff, to re-store the file.
                    // So we upgrade to effectively force saving in-memory stuff.
                    try
                    {
                        Settings.Default.Upgrade();
                    }
                    catch (System.SystemException e)
                    {
                        System.Console.WriteLine($"CheckSettings - Exception{e.Message}");
                    }
                }
            }
        }

        #endregion
    }
}
