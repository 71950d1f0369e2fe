using Launcher;
using Launcher.AlphaBetaController;
using Launcher.Models;
using Launcher.Properties;
using Launcher.Service;
using Launcher.Service.Log;
using Launcher.Updater;
using System;
using System.Collections.Generic;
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
        private HashSet<ProjectItem> _projects = new HashSet<ProjectItem>();

        internal IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH(string[] args)
        {
            #region Loggers and updater initialize 

            ADENONCLKPPNPCOEPKNAKKGIECGMFNNMMJFJ = new ErrorHelperCore(Environment.CurrentDirectory + "\\Services\\Log");

            ADENONCLKPPNPCOEPKNAKKGIECGMFNNMMJFJ.ClearDirectories(5);

            KODAFDAFHPCHIIFHLIJGEHBFJCMIFGLGMBEO = ADENONCLKPPNPCOEPKNAKKGIECGMFNNMMJFJ.InvokeLog("Launcher");

            MALFAPNKKKFFJEIOBHKAPGAOOFIMPGCLEJKI($"Version={EBMGMKLNBPHOJGPJNIEKFFODPOEHCCMFEJGC.JFEJKOGMAKEEEHKPHEEKNLNLGLPGGKLDJCGE()}");

            MALFAPNKKKFFJEIOBHKAPGAOOFIMPGCLEJKI($"Time={DateTime.Now}; Timezone={TimeZoneInfo.Local.DisplayName} ({TimeZoneInfo.Local.Id})");

            BOHIPMOMLOMNMCPNCLPJJFEBPKCIPCNDAPIK(out var tempStatus);

            string gwId = string.Empty, updatecrm = string.Empty, srcCrm = string.Empty;
            string[] urlGateWays = null;

            #if BETA_TEST
            gwId = "YOUR_GATEWAY_CLIENT_ID";
            updatecrm = "YOUR_UPDATE_APP_ID";
            urlGateWays = PBGECKGJNPAOMADIEBKEDDEJKLBGDBMNBKDO.MNOEHJJGLIOBJAGFPNOMMBBBILMLGEENADKG(Settings.Default.UpdateBeta_Gateway_Url);
            srcCrm = Settings.Default.UpdateBeta_Fallback_Urls;
            #else
            gwId = "YOUR_GATEWAY_CLIENT_ID";
            updatecrm = "YOUR_UPDATE_APP_ID";
            urlGateWays = PBGECKGJNPAOMADIEBKEDDEJKLBGDBMNBKDO.MNOEHJJGLIOBJAGFPNOMMBBBILMLGEENADKG(Settings.Default.Update_Gateway_Url);
            srcCrm = Settings.Default.Update_Fallback_Urls;
            #endif

            if (urlGateWays == null)
            {
                urlGateWays = srcCrm.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }


            BNEBNJPPNENJBDJLGJCNNGOGDDAHFJHNMOGH = new UpdateService(EBMGMKLNBPHOJGPJNIEKFFODPOEHCCMFEJGC.JFEJKOGMAKEEEHKPHEEKNLNLGLPGGKLDJCGE(), urlGateWays, gwId, updatecrm, this);
            BNEBNJPPNENJBDJLGJCNNGOGDDAHFJHNMOGH.Log += ILBGMDJALJCGCOPHBPDBILEAHFAOHNDJJDKF;

            CCPJPNMLHOHGEMEMNBOMNGKOJEOCHADICLAJ = new ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF(this);

            string specialCSFile = Path.Combine(Environment.CurrentDirectory, "globcfg.net");

            AEOMLPAOGEENCMKKCMNMGLIIEMLDNBMOCFCL = new SpecialVersionDownloader(CCPJPNMLHOHGEMEMNBOMNGKOJEOCHADICLAJ.JAPJDEEPBKDKIHOLCFHGKMMMOABLPDCANDCG, Properties.Resources.lcl_txt_SpecialCS_Beta_Url, Properties.Resources.lcl_txt_SpecialCS_Alpha_Url, specialCSFile);

            FAIENBKPBOMEDBIEELMDEIFNGDDPHGKJABHN();
            #endregion

            #region Launcher MainWindow

            PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI = new MainWindow();

            NNPMLCPBAGNNPGHGGENLHIJEMKBCNBOEOJNB = PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.OvrlMngr_Overlay;
            NNPMLCPBAGNNPGHGGENLHIJEMKBCNBOEOJNB.OnOverlaysClosed += FMGACMLBDEAIAJFKAGDKAMPLLIAJDJGCCJFH;

            // Get version APP
            Version curVer = EBMGMKLNBPHOJGPJNIEKFFODPOEHCCMFEJGC.JFEJKOGMAKEEEHKPHEEKNLNLGLPGGKLDJCGE();
            string title = Properties.Resources.lcl_txt_Launcher_Title ?? "";
            string version = string.Format("Launcher v.{0}.{1}.{2}", curVer.Major, curVer.Minor, curVer.Build);

            PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.Version = version;
            PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.Title = title;

            PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.Closing += JINOIOIMGPHGGDLFJFCKDOFIHBIMGFKDDGBG;

            // Set status update if update available
            if (BNEBNJPPNENJBDJLGJCNNGOGDDAHFJHNMOGH.LastReceivedUpdateInfo?.IsUpdateAvailable ?? false)
            {
                PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.ShowUpdateAvailable();
            }

            BNEBNJPPNENJBDJLGJCNNGOGDDAHFJHNMOGH.UpdateInfoReceived += GCBCNNKDADOPDDDNCFMKIEDAPFGFMAPCAHCF;

            PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.StartUpdate += BNEBNJPPNENJBDJLGJCNNGOGDDAHFJHNMOGH.StartUpdate;

            HyperlinkHelper.StartingUriProccess += NONMAHEKOHHAMCBNJPLHHIAHNLKFAKGBFEHA;

            #endregion

            #region Enable styles
            var resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("pack://application:,,,/Resources/Icons.xaml", UriKind.RelativeOrAbsolute);

            NLHPMBELCKOLEAIOAEJNLIJCFOEJFDDDHFBC.HIMLIMOONEBLOEKKJELHJBKPIEINLCIKDABI();
            #endregion


            #region CScalp Init
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB = new SubAppLauncher();
            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().UID = Properties.Settings.Default.CScalp_UID;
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

            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.HLNOIDDPGMCGLCJICBDBNDFICJKBLCOLGHEG(new OverlaySystem.OverlaySettings(
                 OverlaySystem.Enums.AlertType.Instruction
                , Launcher.Properties.Resources.lcl_txt_Warning_Need_To_Close_CS_Message
                , Launcher.Properties.Resources.lcl_txt_LogsLocation
                , true
                , new Action<object>((_) =>
                 {
                     Task.Run(() =>
                     {
                         FJBGOPLKLLPBLJNKCPLGEDPLNFDCLNCBKOOP(
                             GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().Path,
                             "cs",
                             synchronizationContext,
                             PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.OvrlMngr_Overlay,
                             CompressionLevel.Optimal,
                             GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().AlphaPath,
                             GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().BetaPath,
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

            FAJMHEOADCHIKCOILOHHLNPBCHFEAAHFHCHP = new CoreMigrationController(
                new Version(1, 2, 24),
                new Version(2, 0, 0),
                new Version(7, 0, 0),
                this,
                this, 
                GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB,
                PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI,
                updateOwnerInfoCS,
                UpdateOwner.CScalp,
                csClearOldVersionFolders,
                csbackupFolders);

            FAJMHEOADCHIKCOILOHHLNPBCHFEAAHFHCHP.EOADOOFKLGPEGGPADMHJFGJBANDBOGKPGCHA += ILBGMDJALJCGCOPHBPDBILEAHFAOHNDJJDKF;
            var subAppView = new SubAppView() { DataContext = GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel };
            subAppView.LaunchRequest += CNGCIGPKMECMFHCFLCEEBFLLDBCNJHGNJALM;
            subAppView.LaunchOldRequest += AEBDJDKCFDKLPDABDIPFGKLJENKELEAKKBIP;
            subAppView.UpdateRequest += DAIOOJJGKEBLBANOCJPJGGKBNBEIDEAMJPJP;
            subAppView.LaunchAlphaRequest += GBIAJEOLGDJHAODBFHEMAIDKKGDCIFANKOKM;
            subAppView.LaunchBetaRequest += GDNKPADEEBKAKBFIIJMCFPPKBGJHPCMIGBIM;

            var csView = new CScalpControl() { ItemsSource = PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.Exchanges };
            subAppView.AdditionalContent = csView;
            subAppView.AboutOverlayContent = new SubAppOverlaySettings(Properties.Resources.lcl_txt_CScalp_GetLicenseExplain);
            subAppView.SettingsOverlayContent = new SubAppOverlaySettings(
                Properties.Resources.lcl_txt_SettingsOverlay_Info,
                GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.LJACFNGGMGIGCGJBHDOCPHGKBLMFEBKMBGEM()
            );
            subAppView.OverlayRequest += JPIIEIFIDJJOBNNNKPOELNOHONOMAFOFFALP;


            PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.cntrl_MainAppPanel.Children.Add(subAppView);
            #endregion

            #region PB Init

            MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG = new SubAppLauncher();
            MABMGGEAAFABCEOLAOKMOBLGGHJCOGBIBKEG.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().UID = (Properties.Settings.Default.BeldaRex_UID);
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
            subAppViewPrBroke.LaunchRequest += e =>
            {
                if (e is SubAppView view) HyperlinkHelper.StartUriProccess(new Uri(view.UrlContent));
            };
            
            PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.cntrl_SecondAppPanel.Children.Add(subAppViewPrBroke);

            #endregion

            #region Trade diary, prop_broker

            #region Trade diary

            var diaryView = new SubAppLauncher();
            diaryView.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().UID = "Link";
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
            diarySubAppView.OverlayRequest += MKPAIBCGFEFMJMOPAJPFDAKCMFMJBNIJDCNJ;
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

            PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.AddSubApp(diarySubAppView, diaryView.ViewModel.Title, Project.DiaryTraider);

            #region Propbroker

            var propBrokerLauncher = new SubAppLauncher();
            propBrokerLauncher.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().UID = "Link";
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

            PELNGEDJOKMDMFLCHLOJIICKJCLMHPAAHKPI.AddSubApp(propBrokerSubAppView, propBrokerLauncher.ViewModel.Title, Project.PropBroker);

            #endregion

            var neededModule = new AppModule[] { AppModule.CScalp };

            var dirFile = Directory.GetFiles(Environment.CurrentDirectory);

            foreach (var item in dirFile)
            {
                if (item.Contains(Properties.Settings.Default.CScalp_ExeName) || item.Contains(Properties.Settings.Default.BeldaRex_ExeName))
                {
                    neededModule = new AppModule[] { AppModule.PropBroker, AppModule.CorrectAnaliz, AppModule.DiaryTraider, AppModule.CScalp };
                    break;
                }
            }

            if (PLALODHMPOGHALKOJDJCDNPALEDCGJMKGAMA(GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB, neededModule, out var isHasMain, out var csFile, out AppModule project, out var isHasNew, out var newFile, out var isHasBeta, out var betaFile, out var hasAlphaFile, out var alphaFile))
            {
                if (isHasMain && !isHasNew)
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().Path = csFile;
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch = File.Exists(csFile);
                    if (GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch)
                    {
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().Version = EHOGKEBPIOKLAPKCJDPIKAIIBHFBJOBFPGOL(csFile);
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.Version = IAEJLHGLLABCHAKJDKEFPGCKPIMIJEALABDE(csFile);
                        if (FAJMHEOADCHIKCOILOHHLNPBCHFEAAHFHCHP.COJCNFOKGFMCDAOFNMDODELEOIMCENPAFIDH())
                        {
                            GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.ButtonsBlockSet = ButtonsBlockSet.StandartWithUpdate;
                        }
                    }
                }
                else if (isHasNew && !isHasMain)
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().Path = newFile;
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch = File.Exists(newFile);
                    if (GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch)
                    {
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().Version = EHOGKEBPIOKLAPKCJDPIKAIIBHFBJOBFPGOL(newFile);
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.Version = IAEJLHGLLABCHAKJDKEFPGCKPIMIJEALABDE(newFile);
                    }
                }
                else if (isHasMain & isHasNew)
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().Path = newFile;
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch = File.Exists(newFile);
                    if (GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunch)
                    {
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().Version = EHOGKEBPIOKLAPKCJDPIKAIIBHFBJOBFPGOL(newFile);
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.Version = IAEJLHGLLABCHAKJDKEFPGCKPIMIJEALABDE(newFile);
                    }
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().OldPath = csFile;
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.ViewModel.CanLaunchOld = false;
                }

                if (isHasBeta)
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().BetaPath = betaFile;
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().BetaVersion = EHOGKEBPIOKLAPKCJDPIKAIIBHFBJOBFPGOL(betaFile);
                    SpecialVersion actualBetaVersion = NLHPMBELCKOLEAIOAEJNLIJCFOEJFDDDHFBC.CHLFGBPANPICNBNHPKIMJDINMEOBHDPFGFKO(MigrationApp.CScalp, SpecialVersionType.Beta);
                    if (actualBetaVersion != null)
                    {
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().BetaNeedDownload = GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().BetaVersion < actualBetaVersion.MinimalVersion;
                    }
                }
                else
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().BetaNeedDownload = true;
                }
                if (hasAlphaFile)
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().AlphaPath = alphaFile;
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().AlphaVersion = EHOGKEBPIOKLAPKCJDPIKAIIBHFBJOBFPGOL(alphaFile);
                    SpecialVersion actualAlphaVersion = NLHPMBELCKOLEAIOAEJNLIJCFOEJFDDDHFBC.CHLFGBPANPICNBNHPKIMJDINMEOBHDPFGFKO(MigrationApp.CScalp, SpecialVersionType.Alpha);
                    if (actualAlphaVersion != null)
                    {
                        GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().AlphaNeedDownload = GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().AlphaVersion < actualAlphaVersion.MinimalVersion;
                    }
                }
                else
                {
                    GFPEIDDCPOFOJFINIECINNNNICDNIDBKDACB.DHMFMCIPBAJFCFDDIKNLKKJIDECBPHHMHJNE().AlphaNeedDownload = true;
                }
            }

        }
    }
}
