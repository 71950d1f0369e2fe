using Launcher;
using Launcher.Helpers;
using Xunit;

namespace Program.Tests.Launcher
{
    /// <summary>
    /// The settings store as the window uses it: MainWindow.IsDarkThemeMode and RadioButton_Checked set
    /// SaveReader.Settings.Theme / .ActionOnStartUp and call SaveReader.Save(); on the next start the core's
    /// constructor calls SaveReader.Load() into a fresh process state.
    /// </summary>
    public class SettingsStoreTests : IDisposable
    {
        private readonly string m_OldAppData = SaveReader.AppDataPath;
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "settings-store-" + Guid.NewGuid().ToString("N"));

        public SettingsStoreTests()
        {
            SaveReader.AppDataPath = m_Dir;
            SaveReader.Settings = new AppSettings();
        }

        public void Dispose()
        {
            SaveReader.AppDataPath = m_OldAppData;
            SaveReader.Settings = new AppSettings();
            if (Directory.Exists(m_Dir)) Directory.Delete(m_Dir, true);
        }

        private static void Restart()
        {
            SaveReader.Settings = new AppSettings();
            SaveReader.Load();
        }

        [Fact]
        public void ThemeAndStartupActionReadBackAfterRestartAreTheLastSaved()
        {
            SaveReader.Settings.Theme = Theme.Dark;
            SaveReader.Save();
            SaveReader.Settings.ActionOnStartUp = ActionOnStartUp.Close;
            SaveReader.Save();
            Restart();
            Assert.Equal(Theme.Dark, SaveReader.Settings.Theme);
            Assert.Equal(ActionOnStartUp.Close, SaveReader.Settings.ActionOnStartUp);
            Assert.True(File.Exists(Path.Combine(m_Dir, "ElsaRex", "Saves", "MainSettings.fsrsave")));
        }
    }
}
