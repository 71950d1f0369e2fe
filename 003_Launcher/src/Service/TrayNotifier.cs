/*
 * Wraps one WinForms NotifyIcon, exposed as a static singleton, to show warning balloons and a
 * tray context menu for a WPF window. Show does nothing until Initialize has set the timeout,
 * title and icon. Show makes the icon visible and restarts a timer that hides it when the interval
 * elapses. ShowForVersionTab shows only when the window state and tab state reported by the window
 * allow it, and stores a folder that a balloon click opens. Clicking the icon hides it and raises
 * OnClick.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Forms;

namespace Launcher.Service
{
    public class TrayNotifier
    {
        readonly SynchronizationContext _synchronizationContext;
        readonly NotifyIcon _notifyIcon;
        readonly System.Timers.Timer _notifyTimer;
        /// <summary>
        /// Keys must be unique: Dictionary.Add throws on a repeat.
        /// </summary>
        readonly Dictionary<int, ToolStripItem> _strips = new Dictionary<int, ToolStripItem>();
        bool _isInitialized;
        bool _isDisposed;
        bool _versionsTabSelected;
        WindowState _mainWindowState;
        string _directoryPath;

        public SynchronizationContext SynchronizationContext => _synchronizationContext;

        public TrayNotifier()
        {
            _notifyIcon = new NotifyIcon();
            _notifyIcon.BalloonTipIcon = ToolTipIcon.Warning;
            _notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            _notifyIcon.Click += notifyIcon_Click;
            _notifyIcon.BalloonTipClicked += _notifyIcon_BalloonTipClicked;
            // 8000 ms is only the value used before Initialize replaces it.
            _notifyTimer = new System.Timers.Timer(8000);
            _notifyTimer.Elapsed += notify_Elapsed;
            // This captures the context of whichever thread first touches the class, since the
            // instance is created statically; it is null if that thread has none.
            _synchronizationContext = SynchronizationContext.Current;
        }

        public bool IsInitialized => _isInitialized;
        /// <summary>
        /// Only the first call applies; later calls return false. The timeout is in milliseconds
        /// and serves as both the balloon duration and the auto-hide delay.
        /// </summary>
        public bool Initialize(int timeout, string title, Icon icon = null)
        {
            if (!_isInitialized)
            {
                _isInitialized = true;
                _notifyTimer.Interval = timeout;
                _notifyIcon.BalloonTipTitle = title;
                _notifyIcon.Icon = icon ?? SystemIcons.Information;
                return true;
            }

            return false;
        }

        public bool IsDisposed => _isDisposed;
        /// <summary>
        /// This returns true only on the first call; Hide stops the timer before the icon is
        /// disposed.
        /// </summary>
        public bool Dispose()
        {
            if (!_isDisposed)
            {
                _isDisposed = true;
                Hide();
                _notifyIcon.Dispose();
                return true;
            }
            return false;
        }

        public void Show(string text)
        {
            if (!_isDisposed && _isInitialized)
            {
                _notifyIcon.BalloonTipText = text;
                _notifyIcon.Visible = true;
                _notifyIcon.ShowBalloonTip((int)_notifyTimer.Interval);
                // Stop then Start restarts the countdown, so each new Show gets the full interval.
                _notifyTimer.Stop();
                _notifyTimer.Start();
            }
        } // Show

        public void ShowForVersionTab(string text, string directoryPath = null)
        {
            // Before any state is reported, the state is Normal and the tab is unselected, so the
            // balloon shows.
            if (_mainWindowState == WindowState.Minimized || !_versionsTabSelected)
            {
                // This overwrites any earlier path; a null argument clears it.
                _directoryPath = directoryPath;
                Show(text);
            }
        }

        public void Hide()
        {
            _notifyTimer.Stop();
            _notifyIcon.Visible = false;
        } // Hide

        public void InTray()
        {
            _notifyIcon.Visible = true;
        } // InTray

        public void MainWindowStateChanged(WindowState state)
        {
            _mainWindowState = state;
        }

        public void VersionsTabSelectedChanged(bool selected)
        {
            _versionsTabSelected = selected;
        }

        public void LineBreate()
        {
            _notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
        } // LineBreate

        public void AddStrips(int key, string header, EventHandler click)
        {
            ToolStripItem strip = _notifyIcon.ContextMenuStrip.Items.Add(header, null, click);
            _strips.Add(key, strip);
        } // AddStrips

        public void AddStrips(string header, ToolStripItem[] items)
        {
            _notifyIcon.ContextMenuStrip.Items.Add(new ToolStripMenuItem(header, null, items));
        } // AddStrips

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread here, so Hide runs off the UI
        /// thread.
        /// </summary>
        void notify_Elapsed(object sender, ElapsedEventArgs e)
        {
            Hide();
        } // notify_Elapsed

        void _notifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            Hide();

            if (_directoryPath != null)
            {
                try
                {
                    // A missing folder is skipped silently; an exception from Process.Start still
                    // propagates, but the finally clears the path.
                    if (Directory.Exists(_directoryPath))
                        Process.Start(new ProcessStartInfo(_directoryPath) { UseShellExecute = true });
                }
                finally
                {
                    _directoryPath = null;
                }
            }
        } // _notifyIcon_BalloonTipClicked

        void notifyIcon_Click(object sender, EventArgs e)
        {
            // The icon is hidden before subscribers run.
            _notifyIcon.Visible = false;
            OnClick?.Invoke();
        } // notifyIcon_Click

        public delegate void OnClickHandler();
        public event OnClickHandler OnClick;

        /// <summary>
        /// The instance is built on first use of the class.
        /// </summary>
        static readonly TrayNotifier _instance = new TrayNotifier();
        public static TrayNotifier Instance => _instance;
    }
}
