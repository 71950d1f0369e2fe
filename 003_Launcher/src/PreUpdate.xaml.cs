/*
 * Backs a pre-update dialog with a view model that holds a bindable flag and a cancellation source
 * for work tied to the dialog. The window exposes that view model as a notifying property. When
 * the window closes, it cancels the source and then disposes it.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace Launcher
{
    public class PreUpdateViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// НУЖНО ЛИ ЗАКРЫТЬ ТЕРМИНАЛ
        /// </summary>
        public bool IsNeedCloseTerminal
        {
            get { return _IsNeedCloseTerminal; }
            set
            {
                _IsNeedCloseTerminal = value;
                // Raises the change event on every set, even when the value is the same.
                OnPropertyChanged(nameof(IsNeedCloseTerminal));
            }
        }
        private bool _IsNeedCloseTerminal;

        #region Props

        /// <summary>
        /// Public field, so no change notification is raised when it is replaced; it may be null,
        /// which the close handler allows for.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The null-conditional call skips raising the event when nobody has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public partial class PreUpdate : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        public PreUpdateViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                OnPropertyChanged(nameof(ViewModel));
            }
        }
        private PreUpdateViewModel _viewModel;

        public PreUpdate()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// ViewModel must be assigned before the window closes, or this handler throws a
        /// NullReferenceException.
        /// </summary>
        private void PreUpdate_OnClosed(object sender, EventArgs e)
        {
            // Cancel runs before Dispose because calling Cancel on a disposed source throws
            // ObjectDisposedException.
            ViewModel.CancellationTokenSource?.Cancel();
            ViewModel.CancellationTokenSource?.Dispose();
        }
    }
}
