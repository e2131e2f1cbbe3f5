using System;
using System.IO;
using System.Xml.Serialization;

namespace SQLMigrationUtility
{
    /// <summary>
    /// The application's settings, saved as XML in the settings folder beside the saved
    /// connections and the log.
    /// </summary>
    public class SQLSettings
    {
        public static SQLSettings AppSettings = new SQLSettings();

        public ConnectionInfo ArchiveDatabaseConnection;

        public static string GetFolderName()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SQLMigrationUtility");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void LoadSettings()
        {
            AppSettings = Load<SQLSettings>("Settings.xml") ?? new SQLSettings();
        }

        public static void SaveSettings()
        {
            Save("Settings.xml", AppSettings);
        }

        /// <summary>
        /// Reads a file of the settings folder, or gives null when there is none yet.
        /// </summary>
        internal static T Load<T>(string fileName) where T : class
        {
            string path = Path.Combine(GetFolderName(), fileName);
            if (!File.Exists(path))
                return null;
            using (FileStream stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        internal static void Save<T>(string fileName, T value)
        {
            using (FileStream stream = File.Create(Path.Combine(GetFolderName(), fileName)))
                new XmlSerializer(typeof(T)).Serialize(stream, value);
        }
    }
}
