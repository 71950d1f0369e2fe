using System.Reflection;
using OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;
using Xunit;

namespace Program.Tests.Launcher
{
    /// <summary>
    /// The log archive (ZipLogsAndOpenArchiveLocation, behind the tile's "logs" button and the crash handler).
    /// That method takes an OverlayManager (a WPF UserControl), so it cannot be entered without WPF; this runs
    /// the steps it rests on, as it joins them: GetClientDataPaths(exe).logPath and its children groups file copied
    /// by CopyDirectory into the archive's "CS" folder, before ZipFile.CreateFromDirectory.
    /// </summary>
    public class LogArchiveTests : IDisposable
    {
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "log-archive-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        private static void CopyDirectory(string source, string archived, string relativePath)
        {
            typeof(IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH).GetMethod("CopyDirectory", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { source, archived, relativePath, new HashSet<string>() });
        }

        [Fact]
        public void LogArchiveFolderHoldsTheLogFiles()
        {
            string client = Directory.CreateDirectory(Path.Combine(m_Dir, "CScalp")).FullName;
            Directory.CreateDirectory(Path.Combine(client, "Log", "Day"));
            File.WriteAllText(Path.Combine(client, "Log", "UnhandledEx.txt"), "crash");
            File.WriteAllText(Path.Combine(client, "Log", "Day", "CScalp.html"), "entry");
            string archived = Path.Combine(m_Dir, "tmp", "CS");

            var paths = IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH.GetClientDataPaths(Path.Combine(client, "CScalp.exe"));
            CopyDirectory(paths.logPath, archived, string.Empty);

            Assert.Equal("crash", File.ReadAllText(Path.Combine(archived, "UnhandledEx.txt")));
            Assert.Equal("entry", File.ReadAllText(Path.Combine(archived, "Day", "CScalp.html")));
        }

        [Fact]
        public void LogArchiveFolderHoldsTheChildrenGroupsFile()
        {
            string client = Directory.CreateDirectory(Path.Combine(m_Dir, "CScalp")).FullName;
            File.WriteAllText(Path.Combine(client, "ModulesChildrenGroups.net"), "groups");
            string archived = Path.Combine(m_Dir, "tmp", "CS");

            var paths = IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH.GetClientDataPaths(Path.Combine(client, "CScalp.exe"));
            CopyDirectory(paths.childrenGroupsJsonPath, archived, "Dsc");

            Assert.Equal("groups", File.ReadAllText(Path.Combine(archived, "ModulesChildrenGroups.net")));
        }
    }
}
