/*
 * Tray notification policy values: Always, Never and OnHiden.
 */
namespace Launcher
{
    public enum NotifyTrayType
    {
        Always,
        Never,
        OnHiden
    }
}
