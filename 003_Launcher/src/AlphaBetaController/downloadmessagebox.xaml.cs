/*
 * Shows a modal window that follows one download-and-install task for the Alpha or Beta build and
 * hands the outcome back to the caller. Show opens the window as a dialog. On Loaded the window
 * awaits the task and then closes itself. A user close first asks for confirmation and then
 * cancels the token source. Progress and completion arrive through OnDownloadProgressChanged and
 * OnDownloadComplete, which fill the bound properties and Result. If neither completion nor
 * cancellation sets Result, it stays at its default: no success, no cancel, null path.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Launcher.AlphaBetaController
{
    /// <summary>
    /// Логика взаимодействия для DownloadMessageBox.xaml
    /// </summary>
    public partial class DownloadMessageBox : Window, INotifyPropertyChanged
    {
        //форма для показа скачивания и установки бинарников CS Alhpa|Beta

        private NetworkSpeeder _speeder = new NetworkSpeeder();
        /// <summary>
        /// The phase of the last progress report. It starts as Download, the enum's default, so
        /// only a first Install report counts as a phase switch.
        /// </summary>
        private ProgressType _type;
        private DownloadAppType _appType;
        /// <summary>
        /// True once the current phase's heading text has been written. ChangeProggressType clears
        /// it on each phase switch so that the next phase writes its own.
        /// </summary>
        private bool _messageSet;
        private readonly Task _task;
        private readonly CancellationTokenSource _cancelSource;

        /// <summary>
        /// Set as soon as closing starts, whether the user or OnLoaded closes the window, so that
        /// later code does not close the window a second time.
        /// </summary>
        private bool _isCancel;
        private DownloadMessageBoxResult result;

        private double downloadedBytes;
        private double totalBytes;
        private double currentSpeed;
        private double maxSpeed;
        private double percentage;
        private string message;
        private bool _isDownloadingFiles;
        public DownloadMessageBoxResult Result
        {
            get { return result; }
            private set { result = value; }
        }
        /// <summary>
        /// Each bound property raises PropertyChanged only when its value actually changes, so
        /// repeated equal progress reports send no needless notifications.
        /// </summary>
        public double DownloadedBytes
        {
            get { return downloadedBytes; }
            set { if (downloadedBytes != value) { downloadedBytes = value; OnPropertyChanged("DownloadedBytes"); } }
        }
        public double TotalBytes
        {
            get { return totalBytes; }
            set { if (totalBytes != value) { totalBytes = value; OnPropertyChanged("TotalBytes"); } }
        }
        public double CurrentSpeed
        {
            get { return currentSpeed; }
            set { if (currentSpeed != value) { currentSpeed = value; OnPropertyChanged("CurrentSpeed"); } }
        }
        public double MaxSpeed
        {
            get { return maxSpeed; }
            set { if (maxSpeed != value) { maxSpeed = value; OnPropertyChanged("MaxSpeed"); } }
        }
        public double Percentage
        {
            get { return percentage; }
            set { if (percentage != value) { percentage = value; OnPropertyChanged("Percentage"); } }
        }
        public string Message
        {
            get { return message; }
            set { if (message != value) { message = value; OnPropertyChanged("Message"); } }
        }

        public bool IsDownloading
        {
            get { return _isDownloadingFiles; }
            set { if (_isDownloadingFiles != value) { _isDownloadingFiles = value; OnPropertyChanged("IsDownloading"); } }
        }


        public DownloadMessageBox()
        {
            InitializeComponent();
            DwmDropShadow.DropShadowToWindow(this);
        }
        /// <summary>
        /// Only awaits the given task and cancels the given source if the window closes early. The
        /// title comes from the app type, and any value outside the two cases leaves the title
        /// unchanged.
        /// </summary>
        public DownloadMessageBox(DownloadAppType type, Task download, CancellationTokenSource source)
        {
            InitializeComponent();
            DwmDropShadow.DropShadowToWindow(this);
            Message = "Wait...";
            _appType = type;
            _task = download;
            _cancelSource = source;
            switch (type)
            {
                case DownloadAppType.BetaCS:
                    Title = Properties.Resources.lcl_txt_DownloadMessageBox_Title_Beta;
                    break;
                case DownloadAppType.AlphaCS:
                    Title = Properties.Resources.lcl_txt_DownloadMessageBox_Title_Alpha;
                    break;
            }
            // Loaded handles the automatic close once the task ends, and Closing turns a user
            // close into a cancellation.
            Loaded += OnLoaded;
            Closing += DownloadMessageBox_Closing;
        }

        /// <summary>
        /// Subscribes to the downloader's progress and completion before starting the download, so
        /// nothing it raises is missed; the caller unsubscribes as before.
        /// </summary>
        public DownloadMessageBox(DownloadAppType type, SpecialVersionDownloader downloader, CancellationTokenSource source)
            : this(type, (Task)null, source)
        {
            downloader.OnDownloadProgress += OnDownloadProgressChanged;
            downloader.OnDownloadComplete += OnDownloadComplete;
            // Assigning the readonly _task is allowed here because this is still a constructor. It
            // replaces the null passed to the chained constructor before Loaded can await it.
            _task = downloader.StartDownload(type, source.Token);
        }

        /// <summary>
        /// A cancelled or failed task ends quietly here; a failure leaves Result without success, which
        /// the caller shows as a failed download.
        /// </summary>
        private async void OnLoaded(object obj, RoutedEventArgs e)
        {
            try
            {
                // The await resumes on the window's dispatcher thread, so the Close below runs on
                // the UI thread. Any failure or cancellation of the task is swallowed here.
                await _task;
            }
            catch (Exception)
            {
            }
            // When the user has already closed the window, _isCancel is true and the window is not
            // closed again.
            if (_isCancel == false) Close();
        }
        private void DownloadMessageBox_Closing(object sender, CancelEventArgs e)
        {
            _isCancel = true;
            //прерываем скачку
            //ставим таск в положение отмены
            if (_task.IsCompleted == false)
            {
                // Only an unfinished task is cancelled and reported as cancelled. When the task
                // has already ended, as on the automatic close, the Result set by
                // OnDownloadComplete is kept.
                _cancelSource.Cancel();
                Result = new DownloadMessageBoxResult()
                {
                    DownloadedCancel = true
                };
            }
        }

        /// <summary>
        /// Routes each report by phase: Install reports show a percent and a file name, and
        /// Download reports show bytes, speed and percent. For example, the first Install report
        /// after downloading switches IsDownloading to false and clears _messageSet, and that
        /// report ends with the title text as its Message. Later Install reports show the file
        /// name.
        /// </summary>
        public void OnDownloadProgressChanged(DownloadProgressInfo info)
        {
            //if any download has been completed, look into some changes in the progress
            //both progresses can use the same progressbar, so that styles of progressbar has to be changed
            ChangeProggressType(info.Type);
            if (info.Type == ProgressType.Install)
            {
                Percentage = info.Percent;
                Message = info.FileName;
                if (IsDownloading == true)
                {
                    IsDownloading = false;
                }

                if (!_messageSet)
                {
                    // sets once
                    switch (_appType)
                    {
                        case DownloadAppType.BetaCS:
                            Message = Properties.Resources.lcl_txt_DownloadMessageBox_Title_Beta;
                            break;
                        case DownloadAppType.AlphaCS:
                            Message = Properties.Resources.lcl_txt_DownloadMessageBox_Title_Alpha;
                            break;
                    }
                    
                    _messageSet = true;
                }
            }
            else
            {
                if (IsDownloading == false)
                {
                    IsDownloading = true;
                }
                DownloadedBytes = info.DownloadedBytes;
                TotalBytes = info.TotalBytes;
                // The speed and its peak come from _speeder, which receives the running byte total
                // on each report.
                CurrentSpeed = _speeder.CalculateSpeed(downloadedBytes);
                MaxSpeed = _speeder.MaxSpeed;
                // For example 5,000 of 20,000 bytes gives 25; an unknown total (0, no
                // Content-Length) shows 0 rather than NaN.
                Percentage = totalBytes > 0 ? (downloadedBytes / totalBytes) * 100 : 0;


                if (!_messageSet)
                {
                    switch (_appType)
                    {
                        case DownloadAppType.BetaCS:
                            Message = Properties.Resources.lcl_txt_DownloadMessageBox_IsDownloadBeta;
                            break;
                        case DownloadAppType.AlphaCS:
                            Message = Properties.Resources.lcl_txt_DownloadMessageBox_IsDownloadAlpha;
                            break;
                    }
                    _messageSet = true;
                }
                

            }
        }
        /// <summary>
        /// The Result built here is what Show returns when the window then closes itself through
        /// OnLoaded.
        /// </summary>
        public void OnDownloadComplete(bool success, string path)
        {
            Result = new DownloadMessageBoxResult
            {
                DownloadedCancel = false,
                SuccessDownloaded = success,
                PathToDownloadedExe = path
            };

        }

        /// <summary>
        /// Blocks in ShowDialog until the window closes, then returns a copy of the Result struct.
        /// Owner must be set first for CenterOwner to work.
        /// </summary>
        public DownloadMessageBoxResult Show(Window owner)
        {
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowDialog();
            return Result;
        }
        /// <summary>
        /// Does nothing while the phase stays the same. On a switch it sets IsDownloading for the
        /// new phase and clears _messageSet, so the new phase writes its heading text once.
        /// </summary>
        private void ChangeProggressType(ProgressType a)
        {
            if (_type == a) return;
            _type = a;

            switch (a)
            {
                case ProgressType.Download:
                    IsDownloading = true;
                    _messageSet = false;
                    break;
                case ProgressType.Install:
                    IsDownloading = false;
                    _messageSet = false;
                    break;
                default:
                    break;
            }

        }

        private void DownloadBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is held down, so clicks with other
            // buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            var mes = Properties.Resources.lcl_txt_DownloadMessageBox_Cancel_Message;
            var caption = Properties.Resources.lcl_txt_DownloadMessageBox_Cancel_Caution;
            var dButton = MessageBox.Show(mes, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            // Marking the event handled stops it from travelling further up the element tree.
            e.Handled = true;
            if (dButton == MessageBoxResult.Yes)
            {
                if (_isCancel == true) return;
                Close();
            }
        }




        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the handler to a local first means a subscriber removed between the null
            // check and the call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
