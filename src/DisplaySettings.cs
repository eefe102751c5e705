/*
 * Holds user display options, the timestamp precision and the interface language, and raises
 * PropertyChanged from their setters so bound views refresh. A language change is applied at once
 * by setting CultureManager.UICulture. That is the change the UICultureChanged handlers of the
 * resource-backed attributes respond to.
 */
namespace CanSnifferWPF
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using Calmelia.CanSnifferModel;
    using Infralution.Localization.Wpf;

    public class DisplaySettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at one-millisecond precision, the same value Clear restores.
        /// </summary>
        TimePrecisions timePrecision = TimePrecisions.OneMs;
        LanguageVersions languageVersion;

        /// <summary>
        /// Culture names used to build the CultureInfo for each language.
        /// </summary>
        private static readonly Dictionary<LanguageVersions, string> languageMnemonics = new Dictionary<LanguageVersions, string>()
            {
                {LanguageVersions.English, "en" },
                {LanguageVersions.Polish, "pl-PL" }
            };

        public TimePrecisions TimePrecision
        {
            get
            {
                return timePrecision;
            }
            set
            {
                timePrecision = value;
                NotifyPropertyChange("TimePrecision");
            }
        }

        public LanguageVersions LanguageVersion
        {
            get
            {
                return languageVersion;
            }
            set
            {
                if (languageVersion != value)
                {
                    languageVersion = value;
                    string mnemonics;

                    // A language with no entry in the table falls back to the operating system's
                    // installed UI culture.
                    if (languageMnemonics.TryGetValue(languageVersion, out mnemonics))
                    {
                        CultureManager.UICulture = new CultureInfo(mnemonics);
                    }
                    else
                    {
                        CultureManager.UICulture = CultureInfo.InstalledUICulture;
                    }

                    NotifyPropertyChange("LanguageVersion");
                }
            }
        }

        /// <summary>
        /// Goes through the property setter, so listeners are notified even when the precision
        /// already was the default.
        /// </summary>
        public void Clear()
        {
            TimePrecision = TimePrecisions.OneMs;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event synchronously on whichever thread ran the setter.
        /// </summary>
        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
