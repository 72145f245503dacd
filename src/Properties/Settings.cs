/*
 * Holds per-user settings through the .NET settings system: a window width and height defaulting
 * to 1000 by 700, and a flag defaulting to true. Each property reads and writes the base indexer
 * under its own name. When nothing is stored yet, the attribute defaults, written as text, are
 * converted to the property's type.
 */
namespace DradeTia.Properties
{
    /// <summary>
    /// User-scoped settings: the main window's size and whether the test-mode hint still shows.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// A single synchronized wrapper is built once and handed out through Default, so every
        /// caller shares the same values, even across threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// User scope lets the value change at run time, but the change persists only when Save is
        /// called on the instance.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public double Width
        {
            get
            {
                return ((double)(this["Width"]));
            }
            set
            {
                this["Width"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("700")]
        public double Height
        {
            get
            {
                return ((double)(this["Height"]));
            }
            set
            {
                this["Height"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool HintEnableTestMode
        {
            get
            {
                return ((bool)(this["HintEnableTestMode"]));
            }
            set
            {
                this["HintEnableTestMode"] = value;
            }
        }
    }
}
