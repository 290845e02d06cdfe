using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace RSSTray.Configuration
{
    /// <summary>
    /// The user's settings, kept as XML in RSSTray.config.xml beside the program.
    /// </summary>
    public class RSSTrayConfig
    {
        static string _filePath = AppDomain.CurrentDomain.BaseDirectory + "RSSTray.config.xml";

        public List<string> FeedList { get; set; } = new List<string>();
        /// <summary>
        /// 0..5 for a scan every 5, 10, 15, 30, 60 or 120 minutes.
        /// </summary>
        public int Interval { get; set; }
        public bool PlaySounds { get; set; }

        /// <summary>
        /// A missing file gives settings with no feeds.
        /// </summary>
        public static RSSTrayConfig load()
        {
            if (!File.Exists(_filePath))
                return new RSSTrayConfig();
            using (FileStream stream = File.OpenRead(_filePath))
                return (RSSTrayConfig)new XmlSerializer(typeof(RSSTrayConfig)).Deserialize(stream);
        }

        public void save()
        {
            using (FileStream stream = File.Create(_filePath))
                new XmlSerializer(typeof(RSSTrayConfig)).Serialize(stream, this);
        }
    }
}
