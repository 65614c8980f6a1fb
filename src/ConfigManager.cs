/*
 * Keeps the editor's user settings in static fields and persists them as an XML file named
 * mimevexeditor.cfg under MimeVex.Settings.DataPath. Init seeds the statics from MimeVex.Settings,
 * then either loads the file over them or writes them out when it is absent. The nested data class
 * is the serialized form: loading copies its fields into the statics, and saving copies the
 * statics into it first. Init must run before any save, because saving writes through mData.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System;

    public class ConfigManager
    {
        /// <summary>
        /// These live values are what SaveSettingsFile serializes, not whatever mData last held.
        /// </summary>
        public static string userDataPath = string.Empty;
        public static int userVideoExportFfmpegGopSize = 20;

        public static ConfigManager.data mData;

        /// <summary>
        /// This is the XmlSerializer shape of the file. Its public fields map one-to-one onto the
        /// statics, and a freshly built instance carries the same defaults.
        /// </summary>
        [Serializable]
        public class data
        {
             public string userDataPath = string.Empty;
             public int userVideoExportFfmpegGopSize = 20;
        }

        /// <summary>
        /// Defaults come from MimeVex.Settings; a missing file is created with them, an existing
        /// one overrides them.
        /// </summary>
        public static void Init()
        {
            string file = MimeVex.Settings.DataPath + "/mimevexeditor.cfg";
            userDataPath = MimeVex.Settings.DataPath;
            userVideoExportFfmpegGopSize = MimeVex.Settings.VideoExportFfmpegGopSize;

            // A fresh instance is needed even when the file exists, because SaveSettingsFile
            // writes into mData and a failed load falls back to saving.
            ConfigManager.mData = new ConfigManager.data();

            if(File.Exists(file))
            {
                ConfigManager.LoadSettingsFile();
            }
            else
            {
                ConfigManager.SaveSettingsFile();
            }
        }

        public static void LoadSettingsFile()
        {
            ConfigManager.LoadSettingsFile(MimeVex.Settings.DataPath + "/mimevexeditor.cfg");
        }

        public static void LoadSettingsFile(string file)
        {

            try
            {

                using (TextReader tr = new StreamReader(file))
                {
                    XmlSerializer s = new XmlSerializer(typeof(ConfigManager.data));
                    ConfigManager.mData = (ConfigManager.data)s.Deserialize(tr);

                    ConfigManager.userDataPath = ConfigManager.mData.userDataPath;
                    ConfigManager.userVideoExportFfmpegGopSize = ConfigManager.mData.userVideoExportFfmpegGopSize;
                }
            }
            catch (Exception)
            {
                // Any read or parse failure, such as a malformed file, rewrites the file at the
                // default path from the current statics. It writes there even when a different
                // file was passed in.
                ConfigManager.SaveSettingsFile();
            }
        }

        public static void SaveSettingsFile()
        {
            string file = MimeVex.Settings.DataPath + "/mimevexeditor.cfg";
            try
            {
                // Existe pas alors on go le crée
                if (!Directory.Exists(MimeVex.Settings.DataPath))
                {
                    Directory.CreateDirectory(MimeVex.Settings.DataPath);
                }

                TextWriter tw = new StreamWriter(file);
                XmlSerializer s = new XmlSerializer(typeof(ConfigManager.data));

                ConfigManager.mData.userDataPath = ConfigManager.userDataPath;
                ConfigManager.mData.userVideoExportFfmpegGopSize = ConfigManager.userVideoExportFfmpegGopSize;
                s.Serialize(tw, ConfigManager.mData);
                tw.Close();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_023", false) + "\n SaveSettingsFile\n" + e.Message);
            }
        }

}
