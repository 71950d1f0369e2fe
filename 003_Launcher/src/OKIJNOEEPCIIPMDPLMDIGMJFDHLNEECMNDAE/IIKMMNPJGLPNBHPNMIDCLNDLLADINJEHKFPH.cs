using Launcher;
using Launcher.AlphaBetaController;
using Launcher.Models;
using Launcher.Properties;
using Launcher.Service;
using Launcher.Service.Log;
using Launcher.Updater;
using Launcher.Controls;
using Launcher.Metadata;
using Launcher.Migration;
using Launcher.Services;
using Launcher.Helpers;
using Launcher.SignalR;
using Launcher.SubApps;
using ElsaRex.Network;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Launcher.Entity;
using System.Windows.Threading;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Media;
using Properties = Launcher.Properties;

namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE
{
    internal partial class IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH : IApplicationFlowController, IOverlayProvider
    {
        private HashSet<Project> _projects = new HashSet<Project>();

        internal IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH(string[] args)
        {
            #region Loggers and updater initialize 

            _errorHelper = new ErrorHelperCore(Environment.CurrentDirectory + "\\Services\\Log");

            _errorHelper.ClearDirectories(5);

            _log = _errorHelper.InvokeLog("Launcher");

            DebugLog($"Version={AssemblyInfo.GetFileVersion()}");

            DebugLog($"Time={DateTime.Now}; Timezone={TimeZoneInfo.Local.DisplayName} ({TimeZoneInfo.Local.Id})");

            TryRegisterOrExtractGuid(out var tempStatus);

            string gwId = string.Empty, updatecrm = string.Empty, srcCrm = string.Empty;
            string[] urlGateWays = null;

            #if BETA_TEST
            gwId = "YOUR_GATEWAY_CLIENT_ID";
            updatecrm = "YOUR_UPDATE_APP_ID";
            urlGateWays = WebRequestHelper.DownloadUrlList(Settings.Default.UpdateBeta_Gateway_Url);
            srcCrm = Settings.Default.UpdateBeta_Fallback_Urls;
            #else
            gwId = "YOUR_GATEWAY_CLIENT_ID";
            updatecrm = "YOUR_UPDATE_APP_ID";
            urlGateWays = WebRequestHelper.DownloadUrlList(Settings.Default.Update_Gateway_Url);
            srcCrm = Settings.Default.Update_Fallback_Urls;
            #endif

            if (urlGateWays == null)
            {
                urlGateWays = srcCrm.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }


            _updateService = new UpdateService(AssemblyInfo.GetFileVersion(), urlGateWays, gwId, updatecrm, this);
            _updateService.Log += LogMessage;

            CCPJPNMLHOHGEMEMNBOMNGKOJEOCHADICLAJ = new ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF(this);

            string specialCSFile = Path.Combine(Environment.CurrentDirectory, "globcfg.net");

            SpecialVersionDownloader = new SpecialVersionDownloader(CCPJPNMLHOHGEMEMNBOMNGKOJEOCHADICLAJ.JAPJDEEPBKDKIHOLCFHGKMMMOABLPDCANDCG, Properties.Resources.lcl_txt_SpecialCS_Beta_Url, Properties.Resources.lcl_txt_SpecialCS_Alpha_Url, specialCSFile);

            InitTrayMenu();
            #endregion

            #region Launcher MainWindow

            _mainWindow = new MainWindow();

            _overlayManager = _mainWindow.OvrlMngr_Overlay;
            _overlayManager.OnOverlaysClosed += UpdateStatusServices;

            // Get version APP
            Version curVer = AssemblyInfo.GetFileVersion();
            string title = Properties.Resources.lcl_txt_Launcher_Title ?? "";
            string version = string.Format("Launcher v.{0}.{1}.{2}", curVer.Major, curVer.Minor, curVer.Build);

            _mainWindow.Version = version;
            _mainWindow.Title = title;

            // Saved theme and startup action come back before ApplyTheme listens (no content is loaded yet).
            SaveReader.Load();
            _mainWindow.SettingsLoaded();
            _mainWindow.IsDarkThemeMode = SaveReader.Settings.Theme == Theme.Dark;
            ThemeSystem.Base.OnThemeChanged += ApplyTheme;
            // Once shown, the window fades its splash out (AppLoaded is called nowhere else).
            _mainWindow.Loaded += (s, e) => _mainWindow.AppLoaded();

            _mainWindow.Closing += OnWindowClosing;

            // The culture combo lists the cultures App loaded, shows the current one, and a choice
            // goes to UpdateCultureIfExisting; a declined change puts the combo back.
            foreach (var culture in ((App)Application.Current).AvailableCultures)
            {
                _mainWindow.AvailableCultures.Add(culture);
            }
            _mainWindow.CmbBx_AvailableCultures.ItemsSource = _mainWindow.AvailableCultures;
            _mainWindow.MainWindow_ErrChangeCultureRequest(Thread.CurrentThread.CurrentUICulture);
            _mainWindow.ChangeCultureRequest += OnCultureChanged;
            FlowChanged += _mainWindow.MainWindow_ErrChangeCultureRequest;

            // Set status update if update available
            if (_updateService.LastReceivedUpdateInfo?.IsUpdateAvailable ?? false)
            {
                _mainWindow.ShowUpdateAvailable();
            }

            _updateService.UpdateInfoReceived += OnUpdateChecked;

            _mainWindow.StartUpdate += _updateService.StartUpdate;

            HyperlinkHelper.StartingUriProccess += OnMinimizeRequested;

            #endregion

            #region Enable styles
            var resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("pack://application:,,,/Resources/Icons.xaml", UriKind.RelativeOrAbsolute);

            ContentService.InitializeApi();
            #endregion


            #region CScalp Init
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB = new SubApp();
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.UID = Properties.Settings.Default.CScalp_UID;
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.Icon = resourceDictionary[@"vector_logo_cs"] as DrawingImage;
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.Title = Properties.Resources.lcl_txt_CScalp_Title;
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.LaunchInfo = Properties.Resources.lcl_txt_CScalp_Info;
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.LaunchText = Properties.Resources.lcl_txt_CScalp_LaunchText;
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.ShortLaunchText = Properties.Resources.lcl_txt_CScalp_ShortLaunchText;
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.MigrationUpdateText = Properties.Resources.lcl_txt_MigrationUpdate;
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.OrientationUpdateAndStartButtons = UpdateAndStartButtonOrientation.Vertical;
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanInfo = true;
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanSettings = true;
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.ButtonsBlockSet = ButtonsBlockSet.CSStandart;
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.TitleFontSize = 24;
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.MarginInfo = new Thickness(0, 8, 0, 8);

            var synchronizationContext = SynchronizationContext.Current;
            List<string> csIgnoreLogList = new List<string> { @"Data\ClustersHistory", @"Data\TicksHistory" };

            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.OverlayContent = (new OverlaySystem.OverlaySettings(
                 OverlaySystem.Enums.AlertType.Instruction
                , Launcher.Properties.Resources.lcl_txt_Warning_Need_To_Close_CS_Message
                , Launcher.Properties.Resources.lcl_txt_LogsLocation
                , true
                , new Action<object>((_) =>
                 {
                     Task.Run(() =>
                     {
                         ZipLogsAndOpenArchiveLocation(
                             GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.Path,
                             "cs",
                             synchronizationContext,
                             _mainWindow.OvrlMngr_Overlay,
                             CompressionLevel.Optimal,
                             GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.AlphaPath,
                             GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.BetaPath,
                             csIgnoreLogList
                         );
                     }
                     );
                 })
                )
            );

            List<string> csbackupFolders = new List<string>
            {
                @"\Data\UserInterface\MarketViewLayout.Default",
                @"\Data\app.prof"
            };

            List<string> csClearOldVersionFolders = new List<string>
            {
                @"\Data",
                $@"\ModulesChildrenGroups.net",
                $@"\ProxyProviderSettings.json",
                $@"\ProxyProviderSettings.tmp",
                $@"\CoreSettingsMigration.json",
                $@"\CoreSettingsMigration.tmp",
                $@"\globcfg.net"
            };

            UpdateCoreViewContent updateOwnerInfoCS = new UpdateCoreViewContent();
            updateOwnerInfoCS.Header = Properties.Resources.lcl_txt_UpdateOverlay_Header_CS;
            updateOwnerInfoCS.Body = Properties.Resources.lcl_txt_UpdateOverlay_Body_CS;
            updateOwnerInfoCS.LinkHeader = Properties.Resources.lcl_txt_UpdateOverlay_InfoOfUpdate_HeaderLink_CS;
            updateOwnerInfoCS.Link = Properties.Resources.lcl_txt_UpdateOverlay_InfoOfUpdate_Link_CS;

            FAJMHEOADCHIKCOILOHHLNPBCHFEAAHFHCHP = new CoreMigrationUpdater(
                new Version(1, 2, 24),
                new Version(2, 0, 0),
                new Version(7, 0, 0),
                this,
                this, 
                GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB,
                _mainWindow,
                updateOwnerInfoCS,
                UpdateOwner.CScalp,
                csClearOldVersionFolders,
                csbackupFolders);

            FAJMHEOADCHIKCOILOHHLNPBCHFEAAHFHCHP.OnLog += LogMessage;
            var subAppView = new SubAppView() { DataContext = GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel };
            subAppView.LaunchRequest += OnLaunchCommand;
            subAppView.LaunchOldRequest += OnLaunchCommandFirstFlag;
            subAppView.UpdateRequest += OnFlowCommand;
            subAppView.LaunchAlphaRequest += OnLaunchCommandThirdFlag;
            subAppView.LaunchBetaRequest += OnLaunchCommandSecondFlag;

            var csView = new CScalpControl() { ItemsSource = _mainWindow.Exchanges };
            subAppView.AdditionalContent = csView;
            subAppView.AboutOverlayContent = new SubAppOverlaySettings(Properties.Resources.lcl_txt_CScalp_GetLicenseExplain);
            subAppView.SettingsOverlayContent = new SubAppOverlaySettings(
                Properties.Resources.lcl_txt_SettingsOverlay_Info,
                GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.OverlayContent
            );
            subAppView.OverlayRequest += OnDrawOverlayRequested;


            _mainWindow.cntrl_MainAppPanel.Children.Add(subAppView);
            #endregion

            #region PB Init

            MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG = new SubApp();
            MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.MainInfo.UID = (Properties.Settings.Default.BeldaRex_UID);
            MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.ViewModel.Icon = resourceDictionary[@"vector_logo_pb"] as DrawingImage;
            MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.ViewModel.Title = Properties.Resources.lcl_txt_BeldaRex_Title;
            MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.ViewModel.LaunchInfo = Properties.Resources.lcl_txt_BeldaRex_Info;
            MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.ViewModel.LaunchText = Properties.Resources.lcl_txt_BeldaRex_LaunchText;
            MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.ViewModel.UseAlternativeStandartButtonBox = true;
            MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.ViewModel.UseGhostButton = true;
            MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.ViewModel.CanInfo = false;
            MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.ViewModel.CanLaunch = true;
            
            var subAppViewPrBroke = new SubAppView() { DataContext = MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.ViewModel };
            subAppViewPrBroke.UrlContent = Resources.lcl_txt_PropBroker_Url;
            subAppViewPrBroke.AboutOverlayContent = new SubAppOverlaySettings(Resources.lcl_txt_BeldaRex_Info);
            subAppViewPrBroke.OverlayRequest += OnDrawSubAppOverlayRequested;
            subAppViewPrBroke.LaunchRequest += e =>
            {
                if (e is SubAppView view) HyperlinkHelper.StartUriProccess(new Uri(view.UrlContent));
            };
            
            _mainWindow.cntrl_SecondAppPanel.Children.Add(subAppViewPrBroke);

            #endregion

            #region Trade diary, prop_broker

            #region Trade diary

            var diaryView = new SubApp();
            diaryView.MainInfo.UID = "Link";
            diaryView.ViewModel.Icon = resourceDictionary[@"vector_logo_td"] as DrawingImage;
            diaryView.ViewModel.Title = Resources.lcl_txt_Diary_Title;
            diaryView.ViewModel.LaunchInfo = Resources.lcl_txt_Diary_Info;
            diaryView.ViewModel.LaunchText = Resources.lcl_txt_Diary_LaunchText;
            diaryView.ViewModel.AdditionalLaunchText = Resources.lcl_txt_Diary_AdditionalLaunchText;
            diaryView.ViewModel.ShowSecondButton = true;
            diaryView.ViewModel.UseAlternativeStandartButtonBox = true;
            diaryView.ViewModel.CanInfo = false;
            diaryView.ViewModel.CanLaunch = true;

            var diarySubAppView = new SubAppView() { DataContext = diaryView.ViewModel };
            diarySubAppView.AboutOverlayContent = new SubAppOverlaySettings(Resources.lcl_txt_TradeDiary_RegistrationDiary);
            diarySubAppView.OverlayRequest += OnDrawSubAppOverlayRequested;
            diarySubAppView.UrlContent = Resources.lcl_txt_Diary_Url;
            diarySubAppView.AdditionalUrlContent = Resources.lcl_txt_Diary_AdditionalUrl;
            diarySubAppView.LaunchRequest += e =>
            {
                if (e is SubAppView view) HyperlinkHelper.StartUriProccess(new Uri(view.UrlContent));
            };
            diarySubAppView.AdditionalLaunchRequest += e =>
            {
                if (e is SubAppView view) HyperlinkHelper.StartUriProccess(new Uri(view.AdditionalUrlContent));
            };

            #endregion

            _mainWindow.AddSubApp(diarySubAppView, diaryView.ViewModel.Title, Project.DiaryTraider);

            #region Propbroker

            var propBrokerLauncher = new SubApp();
            propBrokerLauncher.MainInfo.UID = "Link";
            propBrokerLauncher.ViewModel.Title = Resources.lcl_txt_PropBroker_Title;
            propBrokerLauncher.ViewModel.LaunchInfo = Resources.lcl_txt_PropBroker_Info;
            propBrokerLauncher.ViewModel.LaunchText = Resources.lcl_txt_PropBroker_LaunchText;
            propBrokerLauncher.ViewModel.UseAlternativeStandartButtonBox = true;
            propBrokerLauncher.ViewModel.UseGhostButton = true;
            propBrokerLauncher.ViewModel.CanInfo = false;
            propBrokerLauncher.ViewModel.CanLaunch = true;

            var propBrokerSubAppView = new SubAppView() { DataContext = propBrokerLauncher.ViewModel };
            propBrokerSubAppView.UrlContent = Resources.lcl_txt_PropBroker_Url;
            propBrokerSubAppView.LaunchRequest += e =>
            {
                if (e is SubAppView view) HyperlinkHelper.StartUriProccess(new Uri(view.UrlContent));
            };

            #endregion

            _mainWindow.AddSubApp(propBrokerSubAppView, propBrokerLauncher.ViewModel.Title, Project.PropBroker);

            #endregion

            var neededModule = new SearchPathType[] { SearchPathType.Subdirectory };

            var dirFile = Directory.GetFiles(Environment.CurrentDirectory);

            foreach (var item in dirFile)
            {
                if (item.Contains(Properties.Settings.Default.CScalp_ExeName) || item.Contains(Properties.Settings.Default.BeldaRex_ExeName))
                {
                    neededModule = new SearchPathType[] { SearchPathType.CurrentDirectory, SearchPathType.Registry, SearchPathType.Uninstall, SearchPathType.Subdirectory };
                    break;
                }
            }

            if (TrySearchSubApp(GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB, neededModule, out var isHasMain, out var csFile, out SearchPathType project, out var isHasNew, out var newFile, out var isHasBeta, out var betaFile, out var hasAlphaFile, out var alphaFile))
            {
                if (isHasMain && !isHasNew)
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.Path = csFile;
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch = File.Exists(csFile);
                    if (GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch)
                    {
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.Version = GetApplicationVersionFromPath(csFile);
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.Version = GetFileTitleFromVersion(csFile);
                        if (FAJMHEOADCHIKCOILOHHLNPBCHFEAAHFHCHP.IsMigrationRequired())
                        {
                            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.ButtonsBlockSet = ButtonsBlockSet.StandartWithUpdate;
                        }
                    }
                }
                else if (isHasNew && !isHasMain)
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.Path = newFile;
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch = File.Exists(newFile);
                    if (GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch)
                    {
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.Version = GetApplicationVersionFromPath(newFile);
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.Version = GetFileTitleFromVersion(newFile);
                    }
                }
                else if (isHasMain & isHasNew)
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.Path = newFile;
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch = File.Exists(newFile);
                    if (GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch)
                    {
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.Version = GetApplicationVersionFromPath(newFile);
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.Version = GetFileTitleFromVersion(newFile);
                    }
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.OldPath = csFile;
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunchOld = false;
                }

                if (isHasBeta)
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.BetaPath = betaFile;
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.BetaVersion = GetApplicationVersionFromPath(betaFile);
                    SpecialVersion actualBetaVersion = ContentService.GetSpecialVersion(MigrationApp.CScalp, SpecialVersionType.Beta);
                    if (actualBetaVersion != null)
                    {
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.BetaNeedDownload = GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.BetaVersion < actualBetaVersion.MinimalVersion;
                    }
                }
                else
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.BetaNeedDownload = true;
                }
                if (hasAlphaFile)
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.AlphaPath = alphaFile;
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.AlphaVersion = GetApplicationVersionFromPath(alphaFile);
                    SpecialVersion actualAlphaVersion = ContentService.GetSpecialVersion(MigrationApp.CScalp, SpecialVersionType.Alpha);
                    if (actualAlphaVersion != null)
                    {
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.AlphaNeedDownload = GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.AlphaVersion < actualAlphaVersion.MinimalVersion;
                    }
                }
                else
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.MainInfo.AlphaNeedDownload = true;
                }
            }

        }

        /// <summary>
        /// Every Show and Process method follows the same pattern. The list is parsed or received
        /// on the calling thread, then cleared and rebuilt inside a delegate queued on the view
        /// model's dispatcher. A newer push therefore fully replaces the earlier content instead of
        /// merging with it.
        /// </summary>
        private void ShowSignals(List<SignalBlockEntity> avsig)
        {
            Action invokeMethod = delegate {
                this._mainWindow.ClearSignals();
                foreach (SignalBlockEntity entity in avsig)
                {
                    SignalBlockViewModel item = new SignalBlockViewModel();
                    // The view model is created before the check, but an entry with an invalid URL
                    // is dropped instead of being shown half-filled.
                    if (Uri.IsWellFormedUriString(entity.Url, UriKind.Absolute))
                    {
                        item.Id = entity.Id;
                        item.Priority = entity.Priority;
                        item.Header = entity.Header;
                        item.Body = entity.Body;
                        item.ButtonText = entity.ButtonText;
                        // Unlike courses, the signal URL goes through
                        // TryParseUrl instead of new Uri. Only entries
                        // with an absolute, well-formed URL get that far.
                        item.Url = this.TryParseUrl(entity.Url);
                        item.DefaultContent = entity.DefaultContent;
                        this._mainWindow.AvailableSignalsContent.Add(item);
                    }
                }
            };
            // InvokeAsync queues the work and does not wait for it. Items appear after this method
            // returns, and the order of pushes is kept by the dispatcher queue.
            this._mainWindow.Dispatcher.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ShowReferralPrograms(List<ReferralBlockEntity> programs)
        {
            Action invokeMethod = delegate {
                this._mainWindow.ClearReferralPrograms();
                foreach (ReferralBlockEntity entity in programs)
                {
                    ReferralProgramViewModel item = new ReferralProgramViewModel();
                    item.Id = entity.Id;
                    item.Priority = entity.Prioruty;
                    item.Text = entity.Text;
                    item.Url = entity.Url;
                    item.LightImageUrl = entity.Image;
                    // Unlike banners, the dark URL here is not validated; when ImageAlt is null it
                    // falls back to Image. Neither URL is checked, so referral entries are never
                    // filtered out.
                    item.DarkImageUrl = entity.ImageAlt ?? entity.Image;
                    item.DefaultContent = entity.DefaultContent;
                    // The theme is read once per item when the list arrives. Changing the theme
                    // afterwards does not update these items unless something else calls
                    // SetDarkTheme or SetLightTheme.
                    if (SaveReader.Settings.Theme == Theme.Dark)
                    {
                        item.SetDarkTheme();
                    }
                    else
                    {
                        item.SetLightTheme();
                    }
                    this._mainWindow.AvailableReferralProgramsContent.Add(item);
                }
            };
            this._mainWindow.Dispatcher.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ProcessHelpCoursesEvent(EventDispatcherEntity message)
        {
            // Parsing happens before the dispatch, so malformed JSON surfaces here, on the
            // receiving thread, and the current courses stay untouched.
            List<CourseBlockEntity> avcourse = JsonParser.ParseCourses(message.EventData);
            Action invokeMethod = delegate {
                this._mainWindow.ClearCourses();
                foreach (CourseBlockEntity entity in avcourse)
                {
                    CourseBlockViewModel item = new CourseBlockViewModel();
                    if (Uri.IsWellFormedUriString(entity.Url, UriKind.Absolute))
                    {
                        item.Id = entity.Id;
                        item.Priority = entity.Priority;
                        item.Header = entity.Header;
                        item.Body = entity.Body;
                        item.ButtonText = entity.ButtonText;
                        // The URL was validated as absolute just above, so this constructor is not
                        // expected to throw.
                        item.Url = new Uri(entity.Url);
                        item.DefaultContent = entity.DefaultContent;
                        this._mainWindow.AvailableCourseContent.Add(item);
                    }
                }
            };
            this._mainWindow.Dispatcher.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ProcessLauncherBannersEvents(EventDispatcherEntity message)
        {
            List<BannerEntity> banners = JsonParser.ParseBanners(message.EventData);
            Action invokeMethod = delegate {
                // Banners is replaced rather than cleared, so bindings follow it only if the
                // property raises a change notification. Code that kept the old instance will not
                // see the new items.
                this._mainWindow.Banners = new ObservableCollection<BannerViewModel>();
                foreach (BannerEntity entity in banners)
                {
                    BannerViewModel item = new BannerViewModel();
                    // Both Url and Image must be absolute URIs, because Image is the fallback for
                    // UriSource in every theme. An entry that fails either check is left out
                    // without any notice.
                    if (Uri.IsWellFormedUriString(entity.Url, UriKind.Absolute) && Uri.IsWellFormedUriString(entity.Image, UriKind.Absolute))
                    {
                        item.Id = entity.Id;
                        item.Url = new Uri(entity.Url);
                        item.BannerId = entity.BannerId;
                        item.DefaultContent = entity.DefaultContent;
                        if (SaveReader.Settings.Theme == Theme.Dark)
                        {
                            // In dark theme the alternative image is used only when it is a
                            // well-formed absolute URI. Otherwise the code falls back to Image,
                            // which the outer check has already validated.
                            if (string.IsNullOrEmpty(entity.AlternativeImage) || !Uri.IsWellFormedUriString(entity.AlternativeImage, UriKind.Absolute))
                            {
                                item.UriSource = new Uri(entity.Image);
                            }
                            else
                            {
                                item.UriSource = new Uri(entity.AlternativeImage);
                            }
                        }
                        else
                        {
                            item.UriSource = new Uri(entity.Image);
                        }
                        this._mainWindow.Banners.Add(item);
                    }
                }
            };
            this._mainWindow.Dispatcher.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ProcessLauncherFooterButtonsEvents(EventDispatcherEntity message)
        {
            List<FooterButtonEntity> footers = JsonParser.ParseFooterButtons(message.EventData);
            Action invokeMethod = delegate {
                this._mainWindow.FooterButtons.Clear();
                foreach (FooterButtonEntity entity in footers)
                {
                    FooterButtonViewModel item = new FooterButtonViewModel();
                    // Same rule as for banners: Image must be valid because it is the default
                    // icon, and AlternativeImage is optional.
                    if (Uri.IsWellFormedUriString(entity.Url, UriKind.Absolute) && Uri.IsWellFormedUriString(entity.Image, UriKind.Absolute))
                    {
                        item.Id = entity.Id;
                        item.Priority = entity.Priority;
                        item.Url = new Uri(entity.Url);
                        item.ToolTip = entity.Title;
                        item.DefaultContent = entity.DefaultContent;
                        if (SaveReader.Settings.Theme == Theme.Dark)
                        {
                            if (string.IsNullOrEmpty(entity.AlternativeImage) || !Uri.IsWellFormedUriString(entity.AlternativeImage, UriKind.Absolute))
                            {
                                item.UriSource = new Uri(entity.Image);
                            }
                            else
                            {
                                item.UriSource = new Uri(entity.AlternativeImage);
                            }
                        }
                        else
                        {
                            item.UriSource = new Uri(entity.Image);
                        }
                        this._mainWindow.FooterButtons.Add(item);
                    }
                }
            };
            this._mainWindow.Dispatcher.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ProcessLauncherFooterExchangesEvents(EventDispatcherEntity message)
        {
            List<ExchangeEntity> exchanges = JsonParser.ParseFooterExchanges(message.EventData);
            Action invokeMethod = delegate {
                // Exchanges without a valid absolute URL are skipped. Priority is copied as-is and
                // not sorted here.
                this._mainWindow.Exchanges.Clear();
                foreach (ExchangeEntity entity in exchanges)
                {
                    ExchangeViewModel item = new ExchangeViewModel();
                    if (Uri.IsWellFormedUriString(entity.Url, UriKind.Absolute))
                    {
                        item.Id = entity.Id;
                        item.Url = new Uri(entity.Url);
                        item.Name = entity.Name;
                        item.Priority = entity.Priority;
                        item.DefaultContent = entity.DefaultContent;
                        this._mainWindow.Exchanges.Add(item);
                    }
                }
            };
            this._mainWindow.Dispatcher.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ProcessRealTimeSignals(EventDispatcherEntity message)
        {
            List<RealTimeSignalEntity> signals = JsonParser.ParseSignals(message.EventData);
            Action invokeMethod = delegate {
                this._mainWindow.RealTimeSignals.Clear();
                // IsSignalsAvailable follows each push: an empty or null list clears it. The
                // foreach below throws if signals is null, and this check does not guard against
                // that.
                this._mainWindow.IsSignalsAvailable = (signals != null) && (signals.Count > 0);
                List<RealTimeSignalViewModel> ds = new List<RealTimeSignalViewModel>();
                foreach (RealTimeSignalEntity item in signals)
                {
                    RealTimeSignalViewModel viewModel = new RealTimeSignalViewModel();
                    if (Uri.IsWellFormedUriString(item.Url, UriKind.Absolute))
                    {
                        viewModel.Uri = new Uri(item.Url);
                        viewModel.Symbol = item.Symbol;
                        viewModel.Created = item.Created;
                        // Anything other than Down, including any value added later, is shown as
                        // upward.
                        viewModel.IsUpSide = item.Side != SignalSide.@short;
                        ds.Add(viewModel);
                    }
                }
                // The list is built off to the side and then swapped in as a new collection, so
                // bindings see one replacement instead of one change per item. Clear() above
                // already emptied the old collection, so anyone holding a reference to it now has
                // an empty list.
                this._mainWindow.RealTimeSignals = new ObservableCollection<RealTimeSignalViewModel>(ds);
            };
            this._mainWindow.Dispatcher.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }

        private void ProcessUsefulBooks(EventDispatcherEntity message)
        {
            List<BookEntity> books = JsonParser.ParseBooks(message.EventData);
            Action invokeMethod = delegate {
                this._mainWindow.Books.Clear();
                // Books is the only list with an explicit null check. A null parse result just
                // leaves the shelf empty.
                if (books != null)
                {
                    foreach (BookEntity entity in books)
                    {
                        BookViewModel item = new BookViewModel();
                        if (Uri.IsWellFormedUriString(entity.NavigateUrl, UriKind.Absolute) && Uri.IsWellFormedUriString(entity.CoverUriSource, UriKind.Absolute))
                        {
                            item.Id = entity.Id;
                            item.Header = entity.Header;
                            item.Description = entity.Description;
                            item.NavigateUrl = new Uri(entity.NavigateUrl);
                            item.CoverUriSource = new Uri(entity.CoverUriSource);
                            item.DefaultContent = entity.DefaultContent;
                            this._mainWindow.Books.Add(item);
                        }
                    }
                }
            };
            this._mainWindow.Dispatcher.InvokeAsync(invokeMethod, DispatcherPriority.Normal);
        }
    }
}
