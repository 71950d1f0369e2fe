/*
 * Helpers that find the WPF Window hosting an element, by visual-tree walk, templated parent or
 * Window.GetWindow, and run an action only when a window is found; plus a native-handle lookup.
 */
using System;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace Launcher.Lib
{
    static class WindowExtensions
    {
        public static void ForParentWindow(this object element, System.Action<System.Windows.Window> action)
        {
            var dep = element as DependencyObject;
            // The walk starts at the element's parent, so an element that is itself a Window is
            // not matched; a non-DependencyObject, or a tree with no Window above it, runs
            // nothing.
            while (dep != null)
            {
                dep = VisualTreeHelper.GetParent(dep);
                if (dep is Window)
                {
                    action(dep as System.Windows.Window);
                    return;
                }
            }
        }

        public static void ForTemplatedParentWindow(this object element, System.Action<System.Windows.Window> action)
        {
            // The cast requires a FrameworkElement, and only a direct part of a Window's own
            // template yields a window here.
            var w = ((FrameworkElement)element).TemplatedParent as Window;
            if (w != null)
            {
                action(w);
            }
        }

        public static IntPtr GetHandle(this Window window)
        {
            // Handle stays IntPtr.Zero until the window's native source has been created.
            var he = new WindowInteropHelper(window);
            return he.Handle;
        }
        public static void ForOwnerWindow(this object element, System.Action<System.Windows.Window> action)
        {
            var dep = element as DependencyObject;
            if (dep != null)
            {
                var w = Window.GetWindow(dep);
                if (w != null)
                {
                    action(w);
                }
            }
        }
    }
}
