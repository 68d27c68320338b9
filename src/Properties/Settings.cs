/*
 * Gives typed access to three user-scoped settings. Each one is read and written by name through
 * the ApplicationSettingsBase indexer.
 */
using System.Configuration;

namespace WelvaTo.Properties
{
    /// <summary>
    /// The user's application settings, kept between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One instance, wrapped by Synchronized so that access to it is synchronized; Default
        /// always returns this same object.
        /// </summary>
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// User-scoped, so each user keeps their own value; the attribute gives the value used
        /// before one is saved.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int TextboxAlignType
        {
            get { return (int)this["TextboxAlignType"]; }
            set { this["TextboxAlignType"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FilesPath
        {
            get { return (string)this["FilesPath"]; }
            // The setter only changes the value in memory; the string key must match the property
            // name.
            set { this["FilesPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("en")]
        public string LanguageCode
        {
            get { return (string)this["LanguageCode"]; }
            set { this["LanguageCode"] = value; }
        }
    }
}
