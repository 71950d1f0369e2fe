using System.Windows;

namespace Launcher.Controls
{
    /// <summary>
    /// Message box owned by the launcher's main window when it is shown, so it stays on top of it.
    /// </summary>
    public static class MessageBoxCustom
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Window owner = Application.Current?.MainWindow;
            if (owner != null && owner.IsVisible)
            {
                return MessageBox.Show(owner, text, caption, button, icon);
            }
            return MessageBox.Show(text, caption, button, icon);
        }
    }
}
