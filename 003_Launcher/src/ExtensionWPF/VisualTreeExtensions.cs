/*
 * Searches the WPF visual tree below an element for descendants of type T. FindChild goes
 * depth-first in child order and returns the first match. It looks inside a child only when that
 * child is not itself a T. FindChildren runs the same test on each direct child and collects at
 * most one match per child.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ExtensionWPF
{
    static class VisualTreeExtensions
    {
        public static T FindChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // When the child is a T, its own subtree is not searched, so matches nested under
                // a matching child are never reached.
                var result = (child as T) ?? child.FindChild<T>();
                if (result != null)
                    return result;
            }

            return null;
        } // FindChild

        public static List<T> FindChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            // A null parent yields null here, not an empty list.
            if (parent == null)
                return null;

            var list = new List<T>();

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Each direct child adds at most one item: a panel child holding two buttons
                // contributes only its first button.
                var result = (child as T) ?? child.FindChild<T>();
                if (result != null)
                    list.Add(result);
            }

            return list;
        } // FindChildren

    } // VisualTreeExtensions
}
