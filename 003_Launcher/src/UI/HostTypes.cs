using System.Globalization;

namespace Launcher.UI
{
    /// <summary>
    /// Raised with the UI culture that stays in force when a culture change is declined.
    /// </summary>
    public delegate void FlowChangedHandler(CultureInfo culture);

    /// <summary>
    /// Storage slot the launcher host holds (primary and secondary); nothing reads it yet.
    /// </summary>
    internal sealed class LocalStorage
    {
    }

    /// <summary>
    /// Game launcher slot the launcher host holds; nothing reads it yet.
    /// </summary>
    internal sealed class GameLauncher
    {
    }
}
