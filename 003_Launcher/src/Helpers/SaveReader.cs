/*
 * Stores the static AppSettings instance as indented JSON in the user's roaming AppData folder, in
 * a file named after Settings.Name plus the .fsrsave extension. Save creates the folder when it is
 * missing and overwrites the file. Load replaces Settings only when the folder exists and the file
 * deserializes to a non-null object. Both file names are built from Settings.Name, so Name must be
 * set before either call.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using Newtonsoft.Json;

namespace Launcher.Helpers
{
    class SaveReader
    {

        public static string SaveExtension = ".fsrsave";

        public static string SaveFolder = "ElsaRex/Saves";

        public static string AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        private static Launcher.AppSettings s_settings = new Launcher.AppSettings();

        public static Launcher.AppSettings Settings
        {
            get { return s_settings; }
            set { s_settings = value; }
        }

        public static void Load()
        {
            string text = Path.Combine(AppDataPath, SaveFolder);
            if (!Directory.Exists(text))
            {
                return;
            }
            // OpenOrCreate turns a missing file into an empty one; DeserializeObject then returns
            // null for the empty text, so Settings keeps its current value.
            using (FileStream fileStream = new FileStream(Path.Combine(text, Settings.Name + SaveExtension), FileMode.OpenOrCreate))
            {
                using (StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8))
                {
                    Launcher.AppSettings appSettings = JsonConvert.DeserializeObject<Launcher.AppSettings>(streamReader.ReadToEnd(), new JsonSerializerSettings
                    {
                        ObjectCreationHandling = ObjectCreationHandling.Replace
                    });
                    if (appSettings != null)
                    {
                        Settings = appSettings;
                    }
                }
            }
        }

        public static void Save()
        {
            string text = Path.Combine(AppDataPath, SaveFolder);
            if (!Directory.Exists(text))
            {
                Directory.CreateDirectory(text);
            }
            string path = Path.Combine(text, Settings.Name + SaveExtension);
            string value = JsonConvert.SerializeObject(Settings, Formatting.Indented);
            // Create truncates an existing file, so shorter JSON leaves no old bytes behind.
            using (FileStream fileStream = new FileStream(path, FileMode.Create))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                fileStream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
