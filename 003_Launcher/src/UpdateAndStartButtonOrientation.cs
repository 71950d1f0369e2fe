/*
 * Layout direction of the update and start buttons.
 */
namespace Launcher
{
    public enum UpdateAndStartButtonOrientation
    {
        Horizontal,
        Vertical
    }
}
