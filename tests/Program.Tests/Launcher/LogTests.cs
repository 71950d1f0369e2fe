/*
 * Tests the launcher's HTML day log in a unique temporary folder for each test instance.
 * WriteEntry opens a fresh ErrorHelperCore, logs one entry under "Launcher" and closes the core
 * before returning today's file path, so each test sees written bytes and a released file. The
 * tests then check the file's markup, its code page, exclusive opening, where the day folder lands
 * and which day folders ClearDirectories removes.
 */
using System.Globalization;
using System.Text;
using Launcher.Service.Log;
using Xunit;

namespace Program.Tests.Launcher
{
    /// <summary>
    /// The launcher's log as the core sets it up: ErrorHelperCore over the log folder, InvokeLog("Launcher"),
    /// DebugPrint for each entry, ClearDirectories for old days.
    /// </summary>
    public class LogTests : IDisposable
    {
        /// <summary>
        /// Ending in Services/Log two levels below a unique folder keeps test instances from
        /// sharing log folders.
        /// </summary>
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "launcher-log-" + Guid.NewGuid().ToString("N"), "Services", "Log");

        public void Dispose()
        {
            // The two GetDirectoryName calls strip Log and Services, so the whole unique
            // launcher-log folder is deleted.
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(m_Dir)), true);
        }

        private string WriteEntry(string message)
        {
            var core = new ErrorHelperCore(m_Dir);
            ILog log = core.InvokeLog("Launcher");
            log.DebugPrint(message);
            core.Close();
            return Path.Combine(m_Dir, ErrorHelperCore.GetTodayDirectoryName(), "Launcher.html");
        }

        [Fact]
        public void LogWritesEntryIntoTodaysFile()
        {
            string file = WriteEntry("Version=1.2.3.4");

            string text = File.ReadAllText(file);
            Assert.StartsWith("<html><head>", text);
            Assert.Contains("Version=1.2.3.4</code><BR>", text);
        }

        [Fact]
        public void LogBytesMatchTheCharsetItsHeaderDeclares()
        {
            string file = WriteEntry("Часовой пояс");

            // Code page 1251 is only available on .NET after the code pages provider is
            // registered.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Assert.Contains("Часовой пояс", File.ReadAllText(file, Encoding.GetEncoding(1251)));
        }

        [Fact]
        public void ClosedLogFileIsReleased()
        {
            string file = WriteEntry("Version=1.2.3.4");

            // Opening with FileShare.None throws while any other handle is open, so this passes
            // only if Close released the file.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        /// <summary>
        /// A locale whose short date has slashes still gets one day folder directly under the log folder, which is
        /// what ClearDirectories ages.
        /// </summary>
        [Fact]
        public void DayFolderSitsDirectlyUnderTheLogFolderWhateverTheLocale()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // en-US short dates contain slashes, which would nest folders if used as a path;
            // Assert.Single fails on any extra entry.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                WriteEntry("entry");

                Assert.True(File.Exists(Path.Combine(Assert.Single(Directory.GetDirectories(m_Dir)), "Launcher.html")));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ClearDirectoriesPrunesOnlyDaysOlderThanKept()
        {
            string old = Directory.CreateDirectory(Path.Combine(m_Dir, "old-day")).FullName;
            string fresh = Directory.CreateDirectory(Path.Combine(m_Dir, "fresh-day")).FullName;
            // Six days old against the five kept by ClearDirectories(5), so only old-day qualifies
            // for removal.
            Directory.SetCreationTime(old, DateTime.Now.AddDays(-6));

            new ErrorHelperCore(m_Dir).ClearDirectories(5);

            Assert.False(Directory.Exists(old));
            Assert.True(Directory.Exists(fresh));
        }
    }
}
