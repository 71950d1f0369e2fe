namespace Launcher.Migration
{
    /// <summary>
    /// Base of the updaters that move a sub-application's settings to its new version.
    /// </summary>
    internal abstract class MigrationUpdaterBase
    {
    }
}
