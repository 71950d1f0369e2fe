/*
 * Shows the About window; its View button asks the shell to open the licenses folder, built from
 * the application's base directory and a settings subdirectory name, and logs any failure's
 * exception text instead of letting it escape the click handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace Launcher
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            this.InitializeComponent();
        }

        private void btn_View_Click(object sender, RoutedEventArgs e)
        {
            string appRootDirectoryPath = AppDomain.CurrentDomain.BaseDirectory;
            string licensesSubdirName = Launcher.Properties.Settings.Default.Licenses_SubdirName;
            string licensesFullPath = System.IO.Path.Combine(appRootDirectoryPath, licensesSubdirName);
            try
            {
                // A directory path can't be started as an executable, so the shell must open it
                // with the open verb.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = licensesFullPath,
                    UseShellExecute = true,
                    Verb = "open"
                });
            }
            catch (Exception ex)
            {
                OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE.IIKMMNPJGLPNBHPNMIDCLNDLLADINJEHKFPH.LogMessageFor(this, ex.ToString());
            }
        }
    }
}
