namespace Launcher.Service
{
    /// <summary>
    /// Purchase check for special products. The licence service is not part of the launcher, so
    /// every category answers "no access".
    /// </summary>
    public class LauncherService
    {
        public static LauncherService Instance { get; } = new LauncherService();

        public bool HasSpecialProductAccess(string category)
        {
            return false;
        }
    }
}
