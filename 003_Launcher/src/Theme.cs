/*
 * Color theme choices: White or Dark.
 */
namespace Launcher
{
    public enum Theme
    {
        White,
        Dark
    }
}
