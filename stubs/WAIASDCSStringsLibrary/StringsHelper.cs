// Stand-in for the maker's strings library WAIASDCSStringsLibrary, which is not available.
// It was written from its callers in src/, not from the original, so only the members they use
// are here. The texts come from Strings.{code}.xml, embedded in this assembly.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace WAIASDCSStringsLibrary
{
    /// <summary>
    /// Looks up the localized UI texts by key. English is the fallback language.
    /// </summary>
    public static class StringsHelper
    {
        private const string FallbackCode = "en";

        /// <summary>
        /// The languages that have a table, English first.
        /// </summary>
        private static readonly string[] TableCodes = { "en", "de" };

        /// <summary>
        /// One table per language code, each mapping key to text. Loaded once, on first use.
        /// </summary>
        private static readonly Lazy<Dictionary<string, Dictionary<string, string>>> Tables =
            new Lazy<Dictionary<string, Dictionary<string, string>>>(LoadTables);

        /// <summary>
        /// Returns the text for the key in the language of the culture. A null culture, a language
        /// without a table and a key missing from its table all fall back to English. An unknown
        /// key returns the key itself, so the result is never null.
        /// </summary>
        public static string LoadLocalizedString(string key, CultureInfo culture)
        {
            if (key == null)
            {
                return string.Empty;
            }

            string code = culture == null ? FallbackCode : culture.TwoLetterISOLanguageName;
            string text;
            Dictionary<string, string> table;

            if (Tables.Value.TryGetValue(code, out table) && table.TryGetValue(key, out text))
            {
                return text;
            }

            if (Tables.Value.TryGetValue(FallbackCode, out table) && table.TryGetValue(key, out text))
            {
                return text;
            }

            return key;
        }

        /// <summary>
        /// Returns the codes of the languages that have a table ("en", "de"). Each one is a name
        /// that new CultureInfo(code) accepts. The list is a new copy on every call.
        /// </summary>
        public static List<string> GetLanguageCodes()
        {
            return TableCodes.Where(code => Tables.Value.ContainsKey(code)).ToList();
        }

        private static Dictionary<string, Dictionary<string, string>> LoadTables()
        {
            var tables = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Assembly assembly = typeof(StringsHelper).Assembly;

            foreach (string code in TableCodes)
            {
                using (Stream stream = OpenTable(assembly, code))
                {
                    if (stream != null)
                    {
                        tables[code] = ReadTable(stream);
                    }
                }
            }

            return tables;
        }

        /// <summary>
        /// Opens the embedded Strings.{code}.xml, or returns null when this assembly does not hold it.
        /// </summary>
        private static Stream OpenTable(Assembly assembly, string code)
        {
            string suffix = ".Strings." + code + ".xml";
            string name = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
            return name == null ? null : assembly.GetManifestResourceStream(name);
        }

        /// <summary>
        /// Reads &lt;strings&gt;&lt;string key="..."&gt;text&lt;/string&gt;...&lt;/strings&gt;.
        /// Entries without a key are skipped; for a repeated key the last one wins.
        /// </summary>
        private static Dictionary<string, string> ReadTable(Stream stream)
        {
            var table = new Dictionary<string, string>(StringComparer.Ordinal);
            XDocument document = XDocument.Load(stream);

            foreach (XElement element in document.Root.Elements("string"))
            {
                XAttribute key = element.Attribute("key");
                if (key != null)
                {
                    table[key.Value] = element.Value;
                }
            }

            return table;
        }
    }
}
