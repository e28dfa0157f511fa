/*
 * Typed access to the program's user-scoped settings through ApplicationSettingsBase: each
 * property reads and writes the entry with its own name and casts it to the declared type. One
 * synchronized instance is shared through Default, and values are persisted only when Save is
 * called on it, which is also what raises SettingsSaving.
 */
using System.Configuration;
using ControlLibrary.SpecialControls;

namespace MethodicPublication.Properties
{
    /// <summary>
    /// Настройки программы (значения по умолчанию - в App.config), сохраняются для пользователя.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns a thread-safe wrapper around the new instance, and all code shares
        /// this single object through Default.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        public string DbConnectionString
        {
            get { return (string)this["DbConnectionString"]; }
            set { this["DbConnectionString"] = value; }
        }

        [UserScopedSetting]
        public string FtpIpAddress
        {
            get { return (string)this["FtpIpAddress"]; }
            set { this["FtpIpAddress"] = value; }
        }

        [UserScopedSetting]
        public string FtpPort
        {
            get { return (string)this["FtpPort"]; }
            set { this["FtpPort"] = value; }
        }

        [UserScopedSetting]
        public E_VisibleLanguage MainLanguage
        {
            get { return (E_VisibleLanguage)this["MainLanguage"]; }
            set { this["MainLanguage"] = value; }
        }

        [UserScopedSetting]
        public string LastLogin
        {
            get { return (string)this["LastLogin"]; }
            set { this["LastLogin"] = value; }
        }

        [UserScopedSetting]
        public int BarcodeSize
        {
            get { return (int)this["BarcodeSize"]; }
            set { this["BarcodeSize"] = value; }
        }

        [UserScopedSetting]
        public string BarcodePrinter
        {
            get { return (string)this["BarcodePrinter"]; }
            set { this["BarcodePrinter"] = value; }
        }
    }
}
