/*
 * Pairs a launcher code with a name; the constructor requires both, and they stay writable
 * afterwards.
 */
namespace Launcher.Entity
{
    public class LanguageInfo
    {
        public LanguageInfo(string launcherCode, string name)
        {
            LauncherCode = launcherCode;
            Name = name;
        }

        public string LauncherCode { get; set; }
        public string Name { get; set; }
    }
}
