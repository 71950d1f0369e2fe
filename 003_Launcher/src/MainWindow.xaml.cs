/*
 * Code-behind for the launcher's main window. It holds the bindable collections the XAML shows
 * (sub-apps, community, signal, referral, course and banner content, books, exchanges) and relays
 * user actions out to other code: the update button raises StartUpdate, and closing the culture
 * drop-down raises ChangeCultureRequest. Settings such as the theme and the start-up action are
 * written to SaveReader.Settings and saved at once. Callers on other threads use the Clear*
 * methods and Execute, which run their work on the window's Dispatcher. AppLoaded builds the
 * community jump buttons and then starts the splash-hiding storyboard.
 */
using ExtensionWPF;
using Launcher.Controls;
using Launcher.Helpers;
using Launcher.Entity;
using Launcher.Properties;
using Launcher.Service;
using OverlaySystem;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace Launcher
{
    public partial class MainWindow : System.Windows.Window,INotifyPropertyChanged
    {
        public ObservableCollection<SubAppSelectorViewModel> SubAppSelectors { get; } = new ObservableCollection<SubAppSelectorViewModel>();
        public ObservableCollection<BaseAppView> AvailableSubApps { get; } = new ObservableCollection<BaseAppView>();
        public ObservableCollection<ActionButtonViewModel> ActionSelectors { get; } = new ObservableCollection<ActionButtonViewModel>();
        
        public readonly ObservableCollection<CultureInfo> AvailableCultures = new ObservableCollection<CultureInfo>();
        public readonly List<LanguageInfo> TableLanguage = new List<LanguageInfo>();
        /// <summary>
        /// The start-up action currently chosen. RadioButton_Checked and SettingsLoaded write it,
        /// and it mirrors SaveReader.Settings.ActionOnStartUp.
        /// </summary>
        public ActionOnStartUp LauncherAction { get; set; }

        public delegate void ChangeCultureRequestDlg(CultureInfo culture);
        public event ChangeCultureRequestDlg ChangeCultureRequest;

        public ObservableCollectionNoReset<CmmBlockViewModel> AvailableCmmContent { get; } = new ObservableCollectionNoReset<CmmBlockViewModel>(false);
        public ObservableCollectionNoReset<SignalBlockViewModel> AvailableSignalsContent { get; } = new ObservableCollectionNoReset<SignalBlockViewModel>(false);
        public ObservableCollectionNoReset<ReferralProgramViewModel> AvailableReferralProgramsContent { get; } = new ObservableCollectionNoReset<ReferralProgramViewModel>(false);
        public ObservableCollectionNoReset<CourseBlockViewModel> AvailableCourseContent { get; } = new ObservableCollectionNoReset<CourseBlockViewModel>(false);
        /// <summary>
        /// The property has no setter, so ReCal_CmmBlockButtons swaps the backing field and raises
        /// PropertyChanged itself to make bindings pick up the new collection.
        /// </summary>
        public ObservableCollection<CommunityButtonViewModel> ComunityButtons => comunityButtons;
        private ObservableCollection<CommunityButtonViewModel> comunityButtons = new ObservableCollection<CommunityButtonViewModel>();

        /// <summary>
        /// These collection properties have setters because callers may replace the whole
        /// collection. The notification makes bindings re-read the new instance.
        /// </summary>
        public ObservableCollection<BannerViewModel> Banners
        {
            get => banners;
            set
            {
                banners = value;
                OnPropertyChanged("Banners");
            }
        }
        private ObservableCollection<BannerViewModel> banners = new ObservableCollection<BannerViewModel>();
        public ObservableCollection<FooterButtonViewModel> FooterButtons { get; } = new ObservableCollection<FooterButtonViewModel>();
        public ObservableCollection<ExchangeViewModel> Exchanges { get; } = new ObservableCollection<ExchangeViewModel>();
        public ObservableCollection<RealTimeSignalViewModel> RealTimeSignals
        {
            get => realTimeSignals;
            set
            {
                realTimeSignals = value;
                OnPropertyChanged("RealTimeSignals");
            }
        }
        private ObservableCollection<RealTimeSignalViewModel> realTimeSignals = new ObservableCollection<RealTimeSignalViewModel>();
        public ObservableCollection<BookViewModel> Books { get; } = new ObservableCollection<BookViewModel>();

        /// <summary>
        /// Every set persists the choice and reloads theme resources, even if the value has not
        /// changed. For example, setting true saves Theme.Dark and then calls LoadDarkTheme.
        /// </summary>
        public bool IsDarkThemeMode {
            get => isDarkThemeMode;
            set
            {
                isDarkThemeMode = value;
                if (isDarkThemeMode)
                {
                    SaveReader.Settings.Theme = Theme.Dark;
                    SaveReader.Save();
                    ThemeSystem.Base.LoadDarkTheme();
                }
                else if (!isDarkThemeMode)
                {
                    SaveReader.Settings.Theme = Theme.White;
                    SaveReader.Save();
                    ThemeSystem.Base.LoadWhiteTheme();
                }
                OnPropertyChanged("IsDarkThemeMode");
            }
        }
        private bool isDarkThemeMode = false;

        public bool IsSignalsAvailable
        {
            get => isSignalsAvailable;
            set
            {
                isSignalsAvailable = value;
                OnPropertyChanged(nameof(IsSignalsAvailable));
            }
        }
        private bool isSignalsAvailable = false;

        public MainWindow()
        {
            // InitializeComponent must run first, because the named controls used below are
            // created by it.
            this.InitializeComponent();
            
            this.StateChanged += MainWindow_StateChanged;
            // UpdateButton.Click is the control's own event (not routed), so it is joined here.
            this.UpdBtn_StartUpdateButton.Click += UpdBtn_StartUpdateButton_Click;
            this.PATH_MainTabControl.SelectionChanged += PATH_MainTabControl_SelectionChanged;
            
            // The resource lookups run inside a try whose exceptions are swallowed. If either Add
            // throws, the PreviewKeyDown handler below it is not attached.
            try
            {
                this.ActionSelectors.Add(new ActionButtonViewModel { Content = Properties.Resources.lcl_txt_SettingsTab_Launcher_Minimize, Action = ActionOnStartUp.MinimizeToTray, IsSelected = false });
                // "Close" starts selected until SettingsLoaded applies the saved choice.
                this.ActionSelectors.Add(new ActionButtonViewModel { Content = Properties.Resources.lcl_txt_SettingsTab_Launcher_Close, Action = ActionOnStartUp.Close, IsSelected = true });
                this.PreviewKeyDown += MainWindow_PreviewKeyDown;
            }
            catch (Exception) { }
        }

        private void ButtonEvent_Click(object sender, RoutedEventArgs e)
        {
            if (sender is ItemsControl) this.ReCal_CmmBlockButtons();
        }

        /// <summary>
        /// Rebuilds the community jump buttons from AvailableCmmContent, one per block. Each button
        /// gets the block's category and its position in the list. IndexOf returns the first match,
        /// so a block that appears twice gets the earlier index for both buttons.
        /// </summary>
        public void ReCal_CmmBlockButtons()
        {
            // A new collection is built rather than clearing the old one. The OnPropertyChanged
            // call at the end is what rebinds the view to it.
            this.comunityButtons = new ObservableCollection<CommunityButtonViewModel>();
            var ContentList = this.AvailableCmmContent;
            foreach (var item in ContentList)
            {
                var Button = new CommunityButtonViewModel();
                Button.Text = item.Category;
                var Ndx = ContentList.IndexOf(item);
                Button.Target = Ndx;
                ComunityButtons.Add(Button);
            }
            this.OnPropertyChanged(nameof(ComunityButtons));
        }

        private void AvailableCmmContent_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only additions trigger a rebuild. Remove, Replace and Reset leave the buttons as
            // they were.
            if(e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                this.ReCal_CmmBlockButtons();
        }

        /// <summary>
        /// Precondition: the saved ActionOnStartUp must match one of the selectors added in the
        /// constructor. Otherwise FindIndex gives -1 and the indexer throws.
        /// </summary>
        public void SettingsLoaded()
        {
            var settings = SaveReader.Settings;
            var Ndx = this.ActionSelectors.ToList().FindIndex(x => x.Action == settings.ActionOnStartUp);
            // Select is lazy. ToList forces the lambda to run, which clears IsSelected on every
            // selector before one is set again.
            this.ActionSelectors.Select(x => x.IsSelected = false).ToList();
            this.ActionSelectors[Ndx].IsSelected = true;    
            this.LauncherAction = settings.ActionOnStartUp;
        }
        public void ClearCommunity()
        {
            // Invoke blocks the calling thread until the clear has run on the UI thread, so
            // callers can refill the collection right after.
            this.Dispatcher.Invoke(() =>
            {
                this.AvailableCmmContent.Clear();
            });
        }
        public void ClearSignals()
        {
            this.Dispatcher.Invoke(() =>
            {
                this.AvailableSignalsContent.Clear();
            });
        }
        public void ClearReferralPrograms()
        {
            this.Dispatcher.Invoke(() =>
            {
                this.AvailableReferralProgramsContent.Clear();
            });
        }
        public void ClearCourses()
        {
            this.Dispatcher.Invoke(() =>
            {
                this.AvailableCourseContent.Clear();
            });
        }

        public string Version
        {
            get => (string)GetValue(VersionProperty);
            set => SetValue(VersionProperty, value);
        }
        
        public static readonly DependencyProperty VersionProperty =
            DependencyProperty.Register("Version", typeof(string), typeof(MainWindow), new PropertyMetadata());


        /// <summary>
        /// Queues dlg on the UI thread and returns at once, without waiting for it to run.
        /// InvalidateVisual then asks for a re-render after the delegate's changes.
        /// </summary>
        public void Execute(Action dlg)
        {
            Action action = () =>
            {
                dlg.Invoke();               
                this.InvalidateVisual();
            };
            this.Dispatcher.BeginInvoke(action);
        }

        private string url_checkReferralAccounts = Properties.Resources.txt_HypLink_ReferralAccounts;
        /// <summary>
        /// Only the url is kept. It replaces the resource default that _button_Read_Click opens.
        /// </summary>
        public void SetHelpUsInfo(string url, string head, string body, string footer)
        {
            this.url_checkReferralAccounts = url;
        }

        public void AddSubApp(SubAppView subApp, string Name, Project Id)
        {
            this.AvailableSubApps.Add(new BaseAppView { Type = Id, SubAppView = subApp });
            this.SubAppSelectors.Add(new SubAppSelectorViewModel { Type = Id, Name = Name, IsSelected = false });
        }

        public void UpdateFooterButtons(List<TextBlock> footer)
        {
            Dispatcher.Invoke(() =>
            {
                if (footer?.Count > 0)
                {
                    foreach (var item in footer)
                    {
                    }
                }
            });
            
        }

        public void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            HyperlinkHelper.StartUriProccess(e.Uri);
        }

        private void _button_Read_Click(object sender, RoutedEventArgs e)
        {
            HyperlinkHelper.StartUriProccess(url_checkReferralAccounts);
        }
        public event Action StartUpdate;
        /// <summary>
        /// UpdBtn_StartUpdateButton is hidden until ShowUpdateAvailable makes it visible.
        /// </summary>
        private void UpdBtn_StartUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            this.StartUpdate?.Invoke();
        }

        public void ShowUpdateAvailable()
        {
            this.UpdBtn_StartUpdateButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Call this once the content is loaded. The storyboard is looked up in Grd_CoreTree's
        /// resources, and the cast yields null if that key holds something other than a Storyboard.
        /// </summary>
        public void AppLoaded()
        {
            this.ReCal_CmmBlockButtons();

            var ani = this.Grd_CoreTree.FindResource("Animation_HideSplash") as Storyboard;
            ani.Begin();
        }
        

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            TrayNotifier.Instance.MainWindowStateChanged(this.WindowState);
        }

        private void PATH_MainTabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside the tabs, such as combo boxes.
            // Casting e.Source to TabControl ignores those events.
            TabControl tab = e.Source as TabControl;
            if (tab != null)
            {
                // Tells the tray notifier whether the versions tab is now the selected one.
                TrayNotifier.Instance.VersionsTabSelectedChanged(tab.SelectedItem == this.VersionsTab);
                if(tab.SelectedItem == this.PATH_MainTabItem)
                {
                    this.ctrl_BannerButton.ReRender();
                }
            }
        }

        #region Events
        /// <summary>
        /// Pulses opacity from 0.30 to 1 over delay milliseconds, and back again when reverse is
        /// true, repeating as count says. With FillBehavior.Stop, opacity falls back to its base
        /// value when the animation ends.
        /// </summary>
        void HideMe(System.Windows.UIElement imageControl, RepeatBehavior count, int delay = 500, bool reverse = true)
        {
            var oFadeInAnimation = new DoubleAnimation(0.30, 1, new Duration(new TimeSpan(0, 0, 0, 0, delay)), FillBehavior.Stop)
            {
                RepeatBehavior = count,
                AutoReverse = reverse,
            };
            imageControl.BeginAnimation(System.Windows.UIElement.OpacityProperty, oFadeInAnimation);


        }

        void UnHideMe(System.Windows.UIElement imageControl)
        {
            try
            {
                // Passing null removes any running opacity animation, which restores the
                // property's base value.
                imageControl.BeginAnimation(System.Windows.UIElement.OpacityProperty, null);
            }
            catch (Exception) { }
        }
        #endregion
        
        private void ProfileButton_Click(object sender, RoutedEventArgs e)
        {
            var About = new About();
            About.Owner = this;
            About.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            About.ShowDialog();
        }

        private void OnLauncherActionChanged(object sender, RoutedEventArgs e)
        {
           
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Each radio button's Tag holds its ActionOnStartUp. Checking one stores and saves
            // that action at once.
            if (sender is RadioButton rb)
            {
                if (rb.Tag is ActionOnStartUp action)
                {
                    this.LauncherAction = action;
                    SaveReader.Settings.ActionOnStartUp = this.LauncherAction;
                    SaveReader.Save();
                }
            }
        }

        private void bookItemButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button bt)
            {
                if (bt.Tag is int ndx)
                {
                    // Tag holds a position among the Grid children of the first StackPanel inside
                    // ItmsCntr_Community. ElementAt throws if that position is past the end.
                    var StckPanels = ItmsCntr_Community.FindChild<StackPanel>().FindChildren<Grid>();
                    if (StckPanels == null || StckPanels.Count() <= 0) return;
                    var point = StckPanels.ElementAt(ndx);
                    if (point == null) return;
                    // The grid's bounds are mapped into the scroll viewer's coordinates, so
                    // rect.Top is measured from the top of the visible area. Adding the current
                    // offset gives an absolute offset. For example, a grid 120 px below the
                    // viewport top, with the offset at 300, scrolls to 420.
                    var rect = point.TransformToAncestor(this.ScrllVwr_Community).TransformBounds(new Rect(new Point(0, 0),
                                                     point.RenderSize));
                    this.ScrllVwr_Community.ScrollToVerticalOffset(rect.Top + this.ScrllVwr_Community.VerticalOffset);
                }
            }
        }

        private void OnChangeCultureDropDownClosed(object sender, EventArgs e)
        {
            CultureInfo culture = (((ComboBox)sender).SelectedItem as CultureInfo);
            // Only a culture that differs from the current UI thread culture raises the request,
            // so picking the active language again does nothing.
            if (culture != null && !culture.Equals(Thread.CurrentThread.CurrentUICulture))
            {
                ChangeCultureRequest?.Invoke(culture);
            }
        }

        /// <summary>
        /// Sets the combo box back to the given culture. If the culture is not in
        /// AvailableCultures, IndexOf gives -1 and the selection is cleared.
        /// </summary>
        public void MainWindow_ErrChangeCultureRequest(CultureInfo culture)
        {
            var index = this.AvailableCultures.IndexOf(culture);
            this.CmbBx_AvailableCultures.SelectedIndex = index;
        }

        #region PropertyNotification
        public event PropertyChangedEventHandler PropertyChanged;




        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button Bt)
            {
                // The Uri constructor throws on a relative or malformed string, so the Tag must
                // hold an absolute address.
                if(Bt.Tag is string url && !string.IsNullOrEmpty(url))
                {
                    HyperlinkHelper.StartUriProccess(new Uri(url));
                    
                }

                
            }
        }

        private void CopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button Bt)
            {
                // Only a Tag of type Uri is handled, and it is opened in the same way as the links
                // above. Any other Tag is ignored.
                if (Bt.Tag is Uri uri)
                {
                    HyperlinkHelper.StartUriProccess(uri);
                }
            }
        }

        /// <summary>
        /// Handling Tab in the tunnelling preview phase stops it before any child sees it, so Tab
        /// never moves keyboard focus in this window.
        /// </summary>
        private static void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Every close request is cancelled, so the window stays open when the user closes it.
            // The window is hidden or closed only by other means, such as changes to WindowState,
            // which MainWindow_StateChanged reports to TrayNotifier.
            e.Cancel = true;
            base.OnClosing(e);
        }

        private void _cbxSelection_1_Copy(object sender, RoutedEventArgs e)
        {
            HyperlinkHelper.StartUriProccess(Properties.Resources.lcl_txt_RealTimeSignals_AddSignals_Url);
        }

        private void _wtd_url_cryptoChat_button_Click(object sender, RoutedEventArgs e)
        {
            HyperlinkHelper.StartUriProccess(Properties.Resources.lcl_txt_CryptoChat_Button_Url);
        }
    }
}
