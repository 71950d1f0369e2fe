/*
 * Choices for what the launcher does on startup: minimize to tray or close.
 */
namespace Launcher
{
    public enum ActionOnStartUp
    {
        MinimizeToTray,
        Close
    }
}
