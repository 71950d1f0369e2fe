/*
 * Shows an overlay that reports the Windows, terminal and .NET versions together with their
 * support flags, and offers close and update buttons. The view model holds that state, and each of
 * its property setters raises PropertyChanged under its own name so bindings refresh. The control
 * passes button clicks on to the two Action callbacks that the owner puts on the view model, and
 * hands hyperlink URIs to HyperlinkHelper. The owner must assign ViewModel before the user can
 * click, because both click handlers read it directly.
 */
using Launcher.Service;
using Launcher.Updater;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Launcher
{
    /// <summary>
    /// Holds the overlay's heading, body text and one link with its caption. Its setters raise no
    /// notification, so new text reaches the screen by assigning a new instance to the view model's
    /// View, which does notify.
    /// </summary>
    public class UpdateCoreViewContent
    {
        public string Header { get; set; }
        public string Body { get; set; }
        public string LinkHeader { get; set; }
        public string Link { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Every setter stores the value and then raises PropertyChanged with a literal name, so
    /// renaming a property also means changing its string, or bindings to it stop updating.
    /// </summary>
    public class UpdaterCoreOverlayViewModel : INotifyPropertyChanged
    {
        public string ID { get; set; }

        public UpdateCoreViewContent View
        {
            get => _view;
            set
            {
                _view = value;
                OnPropertyChanged("View");
            }
        }

        public VersionInfo WindowsVersion
        {
            get => _windowsVersion;
            set
            {
                _windowsVersion = value;
                OnPropertyChanged("WindowsVersion");
            }
        }

        public System.Version TerminalVersion
        {
            get => _terminalVersion;
            set
            {
                _terminalVersion = value;
                OnPropertyChanged("TerminalVersion");
            }
        }

        public NetVersionInfo AvailableNETVersion
        {
            get => _availableNETVersion;
            set
            {
                _availableNETVersion = value;
                OnPropertyChanged("AvailableNETVersion");
            }
        }

        public bool IsWindowsSupport
        {
            get => _isWindowsSupport;
            set
            {
                _isWindowsSupport = value;
                OnPropertyChanged("IsWindowsSupport");
            }
        }

        public bool IsTerminalSupport
        {
            get => _isTerminalSupport;
            set
            {
                _isTerminalSupport = value;
                OnPropertyChanged("IsTerminalSupport");
            }
        }

        public bool IsNETAvailable
        {
            get => _isNETAvailable;
            set
            {
                _isNETAvailable = value;
                OnPropertyChanged("IsNETAvailable");
            }
        }

        public bool IsNETSupport
        {
            get => _isNETSupport;
            set
            {
                _isNETSupport = value;
                OnPropertyChanged("IsNETSupport");
            }
        }

        public bool IsUpdateSupport
        {
            get => _isUpdateSupport;
            set
            {
                _isUpdateSupport = value;
                OnPropertyChanged("IsUpdateSupport");
            }
        }

        public bool IsCanUpdate
        {
            get => _isCanUpdate;
            set
            {
                _isCanUpdate = value;
                OnPropertyChanged("IsCanUpdate");
            }
        }

        #region Actions

        /// <summary>
        /// Callbacks supplied by the owner; either may stay null, since the click handlers invoke
        /// them with a null-conditional call.
        /// </summary>
        public Action OnCloseOverlay;
        public Action OnUpdateOverlay;
        #endregion

        #region Private Fields

        private UpdateCoreViewContent _view;
        private VersionInfo _windowsVersion;
        private System.Version _terminalVersion;
        private NetVersionInfo _availableNETVersion;
        private bool _isWindowsSupport;
        private bool _isTerminalSupport;
        private bool _isNETAvailable;
        private bool _isNETSupport;
        private bool _isUpdateSupport;
        private bool _isCanUpdate;
        #endregion



        public UpdaterCoreOverlayViewModel()
        {
            // Gives each instance its own GUID string, set once at construction.
            ID = Guid.NewGuid().ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers the null-conditional call does nothing, so setting a property before
        /// binding is harmless.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Interaction logic for UpdaterCoreOverlay.xaml
    /// </summary>
    public partial class UpdaterCoreOverlay : UserControl, INotifyPropertyChanged
    {

        public UpdaterCoreOverlay()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raising "ViewModel" lets bindings that go through this property re-read every nested
        /// value when the whole view model is swapped.
        /// </summary>
        public UpdaterCoreOverlayViewModel ViewModel
        {
            get => _vm;
            set
            {
                _vm = value;
                OnPropertyChanged("ViewModel");
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Passes the URI of the clicked link to the helper; the handler does not read or
            // change anything else on the event.
            HyperlinkHelper.StartUriProccess(e.Uri);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Throws if ViewModel was never assigned, but a null OnCloseOverlay is simply skipped.
            ViewModel.OnCloseOverlay?.Invoke();
        }

        private void UpdateCloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Invokes the owner's update callback; like the close handler, it needs ViewModel to
            // be set first.
            ViewModel.OnUpdateOverlay?.Invoke();
        }

        #region ViewModel

        private UpdaterCoreOverlayViewModel _vm;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises change events for the control's own ViewModel property, separate from the view
        /// model's own events.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
