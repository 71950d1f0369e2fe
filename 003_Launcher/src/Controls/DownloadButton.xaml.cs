/*
 * A WPF control that downloads the file at FileUrlPath into SavePath, shows the download's queue,
 * progress, completion and error states, and renders its Body text with inline links. The
 * constructor creates a ProviderManager tied to this control, attaches five event handlers and
 * then passes the service to ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF. Each handler posts its update
 * through the Dispatcher at Render priority instead of assigning directly, so updates posted at
 * that priority run on the control's thread in the order they were posted. The completion handler
 * records the file path, which both folder-opening actions later use to pick the directory to
 * open.
 */
using Launcher.Properties;
using Launcher.Service;
using OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;

namespace Launcher.Controls
{
    public partial class DownloadButton : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Its events drive every change to ButtonState and DownloadingProgress, and
        /// DownloadButton_Click sends it each download request.
        /// </summary>
        private ProviderManager DownloadService;

        /// <summary>
        /// Written only by CondensePath when a download completes; until then it is null, and both
        /// folder actions fall back to the base directory.
        /// </summary>
        private string filePath;

        public static DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(DownloadButton), new PropertyMetadata());

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public static DependencyProperty VersionProperty =
            DependencyProperty.Register("Version", typeof(string), typeof(DownloadButton), new PropertyMetadata());

        public string Version
        {
            get => (string)GetValue(VersionProperty);
            set => SetValue(VersionProperty, value);
        }

        /// <summary>
        /// The field name differs from the registered name, so XAML and bindings must use "Body";
        /// each change rebuilds ContentBody through OnBodyTextChanged.
        /// </summary>
        public static DependencyProperty TextBodyProperty =
            DependencyProperty.Register("Body",
                typeof(string), typeof(DownloadButton),
                new PropertyMetadata(OnBodyTextChanged));

        public string Body
        {
            get => (string)GetValue(TextBodyProperty);
            set => SetValue(TextBodyProperty, value);
        }

        /// <summary>
        /// A null new value becomes an empty string, which gives an empty TextBlock.
        /// </summary>
        public static void OnBodyTextChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            if (dependency is DownloadButton downloadButton)
            {
               downloadButton.SetBodyContent(args.NewValue?.ToString() ?? string.Empty);
            }
        }

        public static DependencyProperty SavePathProperty =
            DependencyProperty.Register("SavePath", typeof(string), typeof(DownloadButton), new PropertyMetadata());

        public string SavePath
        {
            get => (string)GetValue(SavePathProperty);
            set => SetValue(SavePathProperty, value);
        }

        public static DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(string), typeof(DownloadButton), new PropertyMetadata());

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public static DependencyProperty OverlayTextProperty =
            DependencyProperty.Register("OverlayText", typeof(string), typeof(DownloadButton), new PropertyMetadata());

        public string OverlayText
        {
            get => (string)GetValue(OverlayTextProperty);
            set => SetValue(OverlayTextProperty, value);
        }

        /// <summary>
        /// Starts as Normal; after that, the code here changes it only through CondenseMethod,
        /// called from the service's event handlers.
        /// </summary>
        public static DependencyProperty ButtonStateProperty =
            DependencyProperty.Register("ButtonState", typeof(DownloadButtonState), typeof(DownloadButton),
                new PropertyMetadata(DownloadButtonState.Normal));

        public DownloadButtonState ButtonState
        {
            get => (DownloadButtonState)GetValue(ButtonStateProperty);
            set => SetValue(ButtonStateProperty, value);
        }

        public static DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(DownloadButton), new PropertyMetadata());

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public static DependencyProperty FileUrlPathProperty =
            DependencyProperty.Register("FileUrlPath", typeof(string), typeof(DownloadButton), new PropertyMetadata());

        public string FileUrlPath
        {
            get => (string)GetValue(FileUrlPathProperty);
            set => SetValue(FileUrlPathProperty, value);
        }

        /// <summary>
        /// The constructor copies the downloader's flag into this property once.
        /// </summary>
        public static DependencyProperty IsFilesAvailableProperty =
            DependencyProperty.Register("IsFilesAvailable", typeof(bool), typeof(DownloadButton),
            new PropertyMetadata());

        public bool IsFilesAvailable
        {
            get => (bool)GetValue(IsFilesAvailableProperty);
            set
            {
                SetValue(IsFilesAvailableProperty, value);
            }
        }

        /// <summary>
        /// A plain property that raises PropertyChanged, not a dependency property, so bindings to
        /// it depend on the INotifyPropertyChanged event.
        /// </summary>
        private double downloadingProgress;

        public double DownloadingProgress
        {
            get => downloadingProgress;
            set 
            {
                downloadingProgress = value;
                OnPropertyChanged("DownloadingProgress");
            }
        }

        /// <summary>
        /// Holds the TextBlock that SetBodyContent builds from Body.
        /// </summary>
        private object contentBody;

        public object ContentBody
        {
            get => contentBody;
            set
            {
                contentBody = value;
                OnPropertyChanged("ContentBody");
            }
        }

        public DownloadButton()
        {
            InitializeComponent();

            #region DownloadService

            DownloadService = new(this);

            DownloadService.InQueue += HandleDownloadInQueue;
            DownloadService.Started += HandleStartDownloading;
            DownloadService.Completed += HandleDownloadCompleted;
            DownloadService.ProgressChanged += HandlerProgressChanged;
            DownloadService.Error += HandleErrorDownloading;

            #endregion

            // This call comes after all five handlers are attached, so events raised during or
            // after it reach them.
            ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF.KFCPODLOFPAOEKKCOAABJAJBHCCHOIDPMCKF(DownloadService);

            // Same effect as assigning IsFilesAvailable, since that setter only calls SetValue.
            SetValue(IsFilesAvailableProperty, DownloadService.Downloader.IsFilesAvailable);
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Queues the state change instead of setting it directly; it runs later at Render
        /// priority.
        /// </summary>
        private void CondenseMethod(DownloadButtonState state)
        {
            Dispatcher.BeginInvoke(() =>
            {
                ButtonState = state;
            }, DispatcherPriority.Render);
        }

        private void CondenseProgress(float progress)
        {
            Dispatcher.BeginInvoke(() =>
            {
                DownloadingProgress = progress;
            }, DispatcherPriority.Render);
        }

        /// <summary>
        /// filePath is also written through the Dispatcher, so it changes on the same thread where
        /// the click actions read it.
        /// </summary>
        private void CondensePath(string path)
        {
            Dispatcher.BeginInvoke(() =>
            {
                filePath = path;
            }, DispatcherPriority.Render);
        }

        private void CondenseToDisplayDownloading()
        {
            Dispatcher.BeginInvoke(DisplayDownloading, DispatcherPriority.Render);
        }

        private void CondenseToStopDownloading()
        {
            Dispatcher.BeginInvoke(StopDownloading, DispatcherPriority.Render);
        }

        private void HandleDownloadInQueue()
        {
            CondenseMethod(DownloadButtonState.InQueue);
        }

        /// <summary>
        /// The state change is queued before the panel is shown; both are posted at the same
        /// priority, so they run in this order.
        /// </summary>
        private void HandleStartDownloading()
        {
            CondenseMethod(DownloadButtonState.Downloading);
            CondenseToDisplayDownloading();
        }

        private void HandleErrorDownloading()
        {
            CondenseMethod(DownloadButtonState.Error);
            CondenseToStopDownloading();
        }

        /// <summary>
        /// The path is queued first, so filePath is already set when the Completed state is
        /// applied.
        /// </summary>
        private void HandleDownloadCompleted(string path)
        {
            CondensePath(path);
            CondenseMethod(DownloadButtonState.Completed);
            CondenseToStopDownloading();
        }

        /// <summary>
        /// receivedBytes is not used; only the progress value is forwarded.
        /// </summary>
        private void HandlerProgressChanged(long receivedBytes, float progress)
        {
            CondenseProgress(progress);
        }

        private void DisplayDownloading()
        {
            cntrl_DownloadProgress.Visibility = Visibility.Visible;
        }

        private void StopDownloading()
        {
            // Hidden rather than Collapsed, so the progress control keeps its layout space.
            cntrl_DownloadProgress.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Builds a folder-opening action and shows it in a centred overlay; the folder is opened
        /// only when the overlay invokes the action.
        /// </summary>
        private void OpenDownloadFolderButton_Click(object sender, RoutedEventArgs e)
        {
            Action<object> action = new((a) =>
            {
                // The base directory is built from two values of
                // ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF.
                string basePath = Path.Combine(ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF.OAILEMNBJMMANCPBFPFCHOBLOEMFADHKPNHA, ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF.EDMKCMBNNNMBLFNHCCJNIFFMJBGBNADCOHMK);

                string subDir = string.Empty;

                if(!string.IsNullOrEmpty(filePath))
                {
                    // Removes every occurrence of basePath from the saved path, e.g. basePath
                    // "C:\D" and filePath "C:\D\a\f.zip" give "\a\f.zip"; a path outside basePath
                    // is left whole.
                    subDir = filePath.Replace(basePath, string.Empty);
                }

                bool isProccessed = false;

                try
                {
                    string fullpath = string.Empty;

                    if (!string.IsNullOrEmpty(subDir))
                    {
                        fullpath = basePath + subDir;
                        // Plain concatenation works because subDir keeps its leading separator;
                        // GetDirectoryName then drops the file name, so "C:\D\a\f.zip" becomes
                        // "C:\D\a".
                        fullpath = Path.GetDirectoryName(fullpath);
                    }

                    // Directory.Exists returns false for an empty string, so when no file path is
                    // known the base directory is tried instead.
                    if (Directory.Exists(fullpath))
                    {
                        // UseShellExecute lets the shell open a directory path, which cannot be
                        // started as an executable.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fullpath) { UseShellExecute = true });
                        isProccessed = true;
                    }
                    else if (Directory.Exists(basePath))
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(basePath) { UseShellExecute = true });
                        isProccessed = true;
                    }
                }
                catch (Exception ex)
                {
                    // After an exception isProccessed stays false, so the failure summary below is
                    // logged as well.
                    IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH.LogMessageFor(this, ex.ToString());
                }

                if (!isProccessed)
                {
                    IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH.LogMessageFor(this, $"TryOpenFileLocation: Failed - Path={basePath}; SubdirName={subDir}");
                }
            });

            OverlayService.ShowOnCenterOverlay(OverlayText, new OverlaySystem.OverlaySettings(
                OverlaySystem.Enums.AlertType.Novice,
                string.Empty,
                Properties.Resources.lcl_txt_Overlays_Action_OpenFolder,
                true,
                action));
        }

        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            // The two flags and the tray setting are passed through unchanged; the service decides
            // what to do with the request.
            DownloadRequestModel settings = new(FileUrlPath, SavePath, false, true, NotifyTrayType.OnHiden);

            DownloadService.OnRequestReceived(settings);
        }

        /// <summary>
        /// Builds the same folder-opening action as OpenDownloadFolderButton_Click but anchors the
        /// overlay to the clicked element instead of centring it.
        /// </summary>
        private void ExpandBodyClick(object sender, RoutedEventArgs e)
        {
            Action<object> action = new((a) =>
            {
                string basePath = Path.Combine(ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF.OAILEMNBJMMANCPBFPFCHOBLOEMFADHKPNHA, ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF.EDMKCMBNNNMBLFNHCCJNIFFMJBGBNADCOHMK);

                string subDir = string.Empty;

                if(!string.IsNullOrEmpty(filePath))
                {
                    subDir = filePath.Replace(basePath, string.Empty);
                }

                bool isProccessed = false;

                try
                {
                    string fullpath = string.Empty;

                    if (!string.IsNullOrEmpty(subDir))
                    {
                        fullpath = basePath + subDir;
                        fullpath = Path.GetDirectoryName(fullpath);
                    }

                    if (Directory.Exists(fullpath))
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fullpath) { UseShellExecute = true });
                        isProccessed = true;
                    }
                    else if (Directory.Exists(basePath))
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(basePath) { UseShellExecute = true });
                        isProccessed = true;
                    }
                }
                catch (Exception ex)
                {
                    IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH.LogMessageFor(this, ex.ToString());
                }

                if (!isProccessed)
                {
                    IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH.LogMessageFor(this, $"TryOpenFileLocation: Failed - Path={basePath}; SubdirName={subDir}");
                }
            });

            // The cast throws if the event is raised by something that is not a FrameworkElement.
            OverlayService.ShowOverlay((FrameworkElement)sender, OverlayText, new OverlaySystem.OverlaySettings(
                OverlaySystem.Enums.AlertType.Novice,
                string.Empty,
                Properties.Resources.lcl_txt_Overlays_Action_OpenFolder,
                true,
                action));
        }

        /// <summary>
        /// Turns Body text into a TextBlock in which each "[text](target)" becomes a Hyperlink when
        /// the target passes the URL check and a plain Run otherwise; all other text stays as Runs
        /// in its original order.
        /// </summary>
        private void SetBodyContent(string value)
        {
            // The lazy pattern matches each link on its own, so "[a](x) and [b](y)" gives two
            // matches, not one spanning both.
            var hyperLinks = Regex.Matches(value, "\\[.*?\\]\\(.*?\\)").Cast<Match>().Select(m => m.Value).ToArray();
            string replacedValue = value;

            for (int i = 0; i < hyperLinks.Length; i++)
            {
                string? item = hyperLinks[i];
                // Replace wraps every occurrence, so a link listed twice gets wrapped twice; the
                // extra empty pieces are dropped by the split. Any ";;" already in the body also
                // becomes a split point.
                replacedValue = replacedValue.Replace(item, ";;" + item + ";;");
            }

            var parsedValue = replacedValue.Split(new[] { ";;" }, StringSplitOptions.RemoveEmptyEntries);

            // A new TextBlock is built on each change, so Clear has nothing to remove.
            TextBlock textBlock = new();
            textBlock.Inlines.Clear();

            foreach (string text in parsedValue)
            {
                // Group 1 is the link text; group 2 is greedy and keeps the parentheses, which are
                // stripped before the Uri is built.
                var match = Regex.Match(text, @"\[([^\[]+)\](\(.*\))");
                if (match.Success)
                {
                    // replace url of pattern:  https://www.something.com/
                    if (Regex.Match(match.Groups[2].Value, "(((ftp|http|https):\\/\\/)|(\\/)|(..\\/))(\\w+:{0,1}\\w*@)?(\\S+)(:[0-9]+)?(\\/|\\/([\\w#!:.?+=&%@!\\-\\/]))?").Success)
                    {
                        // The check above also accepts a relative target such as "/x" or "../x",
                        // so the Uri is built as relative or absolute.
                        var hyperLink = new Hyperlink(new Run(match.Groups[1].Value))
                        {
                            NavigateUri = new Uri(match.Groups[2].Value.Replace("(", "").Replace(")", ""), UriKind.RelativeOrAbsolute)
                        };

                        hyperLink.RequestNavigate += (sender, args) =>
                        {
                            // Clicks are sent to HyperlinkHelper.StartUriProccess with the link's
                            // Uri.
                            HyperlinkHelper.StartUriProccess(args.Uri);
                        };

                        textBlock.Inlines.Add(hyperLink);
                    }
                    else
                    {
                        // A target the check rejects keeps its link text as plain text.
                        textBlock.Inlines.Add(new Run(match.Groups[1].Value));
                    }
                }
                else
                {
                    // Text around the links, including spaces, is kept as a Run.
                    var run = new Run(text);
                    textBlock.Inlines.Add(run);
                }
            }

            // The setter raises PropertyChanged, so a bound view picks up the new TextBlock.
            ContentBody = textBlock;
        }
    }
}
