/*
 * Theme name choices: Dark or Light.
 */
namespace Launcher
{
    public enum ThemeName
    {
        Dark,
        Light
    }
}
