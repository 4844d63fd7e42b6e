/*
 * Holds the application's settings as static properties that other code reads and writes directly;
 * the shown code does no loading or saving.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;


namespace TelviTia.Shepherd.Config
{
    public static class Settings
    {
        #region ---------SETTINGS--------

        public static int ScreenMonitor { get; set; }
        public static bool ScreenMaximized { get; set; }
        public static double ScreenAppWidth { get; set; }
        public static double ScreenAppHeight { get; set; }
        /// <summary>
        /// ForceTopMost and ShowCursor start at fixed defaults; the other properties keep their
        /// type defaults until assigned.
        /// </summary>
        public static bool ForceTopMost { get; set; } = false;
        public static bool ShowCursor { get; set; } = true;
        public static bool Debug { get; set; }
        public static uint MaxRecentConfigs { get; set; }
        public static string DefaultStoreDataFolder { get; set; }
        public static string CustomSequencesFolder { get; set; }
        public static bool SingleInstance { get; set; }

        #region LANGUAGE

        /// <summary>
        /// Backing value for Language; the setter compares against it so LanguageChanged fires only
        /// on a real change.
        /// </summary>
        private static string currentLanguage = "";

        public static event EventHandler LanguageChanged;
        public static string Language
        {
            get
            {
                return currentLanguage;
            }
            set
            {
                if(currentLanguage != value)
                {
                    currentLanguage = value;
                    // Listeners receive a null sender and are called on whatever thread set the
                    // property.
                    LanguageChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Indexed first by text key, then by language, as Utils.tr reads it:
        /// LanguageStrings[key][Language].
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> LanguageStrings = new Dictionary<string, Dictionary<string, string>>();

        #endregion

        #region EMAIL SEND

        public static string SmtpHost { get; set; }
        public static int SmtpPort { get; set; }
        public static string SmtpUser { get; set; }
        public static string SmtpPass { get; set; }
        public static bool SmtpUseSsl { get; set; }
        public static string FromEmail { get; set; }
        public static string FromName { get; set; }
        public static string BccEmail { get; set; }

        #endregion

        #region SHEPHERD & MULTIPROCESS Communications

        public static bool EnableShepherd { get; set; } = true;

        #endregion

        #endregion
    }
}
