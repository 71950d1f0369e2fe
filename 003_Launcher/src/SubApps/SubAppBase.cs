namespace Launcher.SubApps
{
    /// <summary>
    /// Base of the sub-applications the launcher shows as tiles (CS, PB, diary, prop broker).
    /// </summary>
    internal abstract class SubAppBase
    {
    }
}
