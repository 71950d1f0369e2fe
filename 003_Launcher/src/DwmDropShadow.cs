/*
 * Turns on a desktop-composition shadow for a WPF window through two dwmapi calls. If the native
 * window handle does not exist yet, the work is deferred to the window's SourceInitialized event,
 * which fires once the handle is created.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Launcher
{
    public static class DwmDropShadow
    {
        [DllImport("dwmapi.dll", PreserveSig = true)]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        [DllImport("dwmapi.dll", PreserveSig = true)]
        private static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref Margins pMarInset);

        /// <summary>
        /// Tries at once; a false result, such as a zero handle before the window is shown,
        /// subscribes a one-time retry.
        /// </summary>
        public static void DropShadowToWindow(Window window)
        {
            if (!DropShadow(window))
            {
                window.SourceInitialized += new EventHandler(TryShadowWindow);
            }
        }

        private static void TryShadowWindow(object sender, EventArgs e)
        {
            Window window = (Window)sender;
            DropShadow(window);
            // Unsubscribing with a new delegate works because delegates for the same static method
            // compare equal, so the retry runs only once.
            window.SourceInitialized -= new EventHandler(TryShadowWindow);
        }

        private static bool DropShadow(Window window)
        {
            try
            {
                WindowInteropHelper helper = new WindowInteropHelper(window);
                int num = 2;
                // The last argument is the byte size of num, an int, which the native call needs
                // to read the value.
                if (DwmSetWindowAttribute(helper.Handle, 2, ref num, 4) == 0)
                {
                    // All four margins are zero and passed as is to DwmExtendFrameIntoClientArea.
                    Margins margins = new Margins
                    {
                        Bottom = 0,
                        Left = 0,
                        Right = 0,
                        Top = 0
                    };
                    // True only when both native calls return zero, which is success for these
                    // HRESULT-returning functions.
                    return (DwmExtendFrameIntoClientArea(helper.Handle, ref margins) == 0);
                }
                return false;
            }
            catch (Exception)
            {
                // Any managed exception, such as a missing dwmapi.dll, is reported as false
                // instead of being thrown to the caller.
                return false;
            }
        }
    }
}
