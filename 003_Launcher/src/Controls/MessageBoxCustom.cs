using System.Windows;

namespace Launcher.Controls
{
    /// <summary>
    /// The launcher's message box.
    /// </summary>
    public static class MessageBoxCustom
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Blocks until the user closes the box, then returns the chosen button.
            return MessageBox.Show(text, caption, button, icon);
        }
    }
}
