/*
 * Event handlers for a shared window template's custom title bar and caption buttons: dragging,
 * restore-on-drag from maximized, double-click maximize, minimize, close, and a native message on
 * icon click. Each handler finds its window through the WindowExtensions helpers. The maximize and
 * icon handlers need the sender to be a direct template part of the window, while the others walk
 * up the visual tree.
 */
using Launcher;
using Launcher.Lib;
using Launcher.Styles;
using Launcher.Updater;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

namespace Launcher.Styles
{
    public partial class RD1_CommonStyles : ResourceDictionary
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hwnd, UInt32 msg, IntPtr wParam, IntPtr lParam);

        void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            var evtArgs = e as MouseEventArgs;
            if (evtArgs.LeftButton == MouseButtonState.Pressed)
            {
                sender.ForParentWindow(w =>
                {
                    if (w.WindowState == WindowState.Maximized)
                    {
                        w.BeginInit();
                        double offsetX = 40;

                        var relativePosition = evtArgs.MouseDevice.GetPosition(w);
                        // Math.Max keeps each width at least offsetX, so the ratio below never
                        // divides by zero or goes negative.
                        var widthBefore = Math.Max(w.ActualWidth - 2.0 * offsetX, offsetX);

                        w.WindowState = WindowState.Normal;

                        var widthAfter = Math.Max(w.ActualWidth - 2.0 * offsetX, offsetX);

                        // Example: with the cursor at X 960, a maximized width of 1920 gives
                        // widthBefore 1840 and a restored width of 800 gives widthAfter 720, so
                        // Left = 920 × (1 − 720/1840) ≈ 560.
                        w.Left = (relativePosition.X - offsetX) * (1 - widthAfter / widthBefore);
                        w.Top = -7;
                        w.EndInit();
                        w.DragMove();
                    }
                });
            }
        }
        void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1)
            {
                // A double click toggles maximize instead of starting a drag; it uses the
                // templated-parent lookup, so it only works when the title bar is a direct
                // template part.
                MaximizeRestore_Click(sender, e);
                return;
            }
            else
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    sender.ForParentWindow(w => w.DragMove());
                }
            }
        }

        void MaximizeRestore_Click(object sender, RoutedEventArgs e)
        {
            sender.ForTemplatedParentWindow(w =>
            {
                // Windows that cannot resize are never maximized or restored from here.
                if (w.ResizeMode == ResizeMode.CanResize || w.ResizeMode == ResizeMode.CanResizeWithGrip)
                {
                    w.WindowState = w.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                }
            });
        }
        void Minimize_Click(object sender, RoutedEventArgs e)
        {
            sender.ForParentWindow(w =>
            {
                // Only NoResize blocks minimizing; CanMinimize still allows it.
                if (w.ResizeMode != ResizeMode.NoResize)
                {
                    w.WindowState = WindowState.Minimized;
                }
            });
        }
        void Icon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            sender.ForTemplatedParentWindow(w =>
            {
                var handle = w.GetHandle();
                // Sends a Win32 message to the window's native handle through the user32
                // SendMessage import declared above.
                SendMessage(handle, 0x0112, (IntPtr)0xF100, (IntPtr)32);
            });
        }

        void Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception thrown while finding or closing the window is swallowed, so the
                // click handler always returns normally.
                sender.ForParentWindow(w => w.Close());
            }
            catch (Exception)
            {

            }
        }
    } 
}
