// Stand-in for the maker's DALNEZOApplicationLibraryData library, written from its one caller in
// src/ (ConfigurationPortalViewModel): it writes configuration items to a sample file.
using System;
using System.IO;
using System.Xml.Serialization;
using WAIASDCSUIManager;

namespace DALNEZOApplicationLibraryData
{
    public static class DcsConfigurationHelper
    {
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(AsCfgItemCollection), new XmlRootAttribute("Configuration"));

        /// <summary>
        /// Writes the items to a sample configuration file; an empty path means
        /// SampleConfiguration.xml in the "Automation Server System" documents folder, beside (not
        /// in) the project folder.
        /// </summary>
        public static void WriteSampleConfiguration(AsCfgItemCollection items, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Automation Server System");
                Directory.CreateDirectory(folder);
                path = Path.Combine(folder, "SampleConfiguration.xml");
            }
            using (StreamWriter writer = new StreamWriter(path))
            {
                _serializer.Serialize(writer, items);
            }
        }
    }
}
