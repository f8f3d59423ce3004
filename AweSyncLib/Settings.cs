using System;
using System.IO;
using System.Xml.Linq;

namespace AweSyncLib
{
    /// <summary>
    /// The user's settings, kept as Settings.xml in the data folder, for example
    /// &lt;Settings&gt;&lt;GoogleUser&gt;me@example.com&lt;/GoogleUser&gt;&lt;UseSsl&gt;true&lt;/UseSsl&gt;
    /// &lt;LotusMailDb&gt;MailDb&lt;/LotusMailDb&gt;&lt;/Settings&gt;. A missing file or element keeps its default.
    /// </summary>
    public class Settings
    {
        public string GoogleUser { get; set; }
        public string GooglePasswd { get; set; }
        public bool UseSsl { get; set; } = true;

        /// <summary>
        /// The Lotus mail database; a relative path is taken inside the data folder.
        /// </summary>
        public string LotusMailDb { get; set; }

        public Settings(bool loadDefaults)
        {
            var path = Path.Combine(GetDataFolder(), "Settings.xml");
            if (loadDefaults || !File.Exists(path))
                return;

            var root = XDocument.Load(path).Root;
            GoogleUser = (string)root.Element("GoogleUser");
            GooglePasswd = (string)root.Element("GooglePasswd");
            UseSsl = (bool?)root.Element("UseSsl") ?? UseSsl;
            LotusMailDb = (string)root.Element("LotusMailDb");
        }

        public static string GetDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AweSync");
        }
    }
}
