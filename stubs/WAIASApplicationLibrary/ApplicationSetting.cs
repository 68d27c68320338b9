// Stand-in for the maker's WAIASApplicationLibrary, written from its callers in src/.
using System;
using System.IO;

namespace WAIASApplicationLibrary
{
    public static class ApplicationSetting
    {
        /// <summary>
        /// The folder that holds the system extracts: SystemData beside the program.
        /// </summary>
        public static string GetSystemDataDir()
        {
            return Path.Combine(AppContext.BaseDirectory, "SystemData");
        }
    }
}
