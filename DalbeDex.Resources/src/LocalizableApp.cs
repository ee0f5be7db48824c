/*
 * Holds a fixed table of language codes with display names and the current choice, and swaps the
 * application's merged resource dictionary when that choice changes. Setting Language builds a
 * pack URI from the code, merges the new dictionary, drops the previously merged one and then
 * raises LanguageChanged. FromName picks an entry by code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Windows;

namespace DalbeDex.Resources
{
    public partial class LocalizableApp
    {
        /// <summary>
        /// The {0} slot takes LanguageState.Name, so "zh-CN" loads lang.zh-CN.xaml from the
        /// DalbeDex.Resources assembly.
        /// </summary>
        private const string LANGUAGE_PATH = "pack://application:,,,/DalbeDex.Resources;component/lang.{0}.xaml";
        private const string DEFAULT_LANGUAGE = "en";

        public class LanguageState
        {
            public LanguageState(string name, string displayName)
            {
                Name = name;
                DisplayName = displayName;
            }

            public string Name { get; private set; }
            public string DisplayName { get; private set; }
        }
        /// <summary>
        /// Entry order matters, because index 0 ("en") is what Language returns until a language is
        /// set.
        /// </summary>
        private static List<LanguageState> _languages = new List<LanguageState>
        {
            new LanguageState("en","English"),
            new LanguageState("zh-CN","简体中文"),
            new LanguageState("zh-TW","繁體中文"),
            new LanguageState("ru","Русский"),
            new LanguageState("de","Deutsch"),
            new LanguageState("fr","Français"),
            new LanguageState("jp","日本語"),
            new LanguageState("es","Español"),
            new LanguageState("it","Italiano"),
            new LanguageState("kr","한국어"),
            new LanguageState("th","ภาษาไทย")
        };

        public static List<LanguageState> Languages
        {
            get { return _languages; }
        }


        private static LanguageState _language;

        public static LanguageState Language
        {
            get { return _language ?? _languages[0]; }
            set
            {
                // The check compares references, so only the exact same instance is skipped. A
                // null from FromName changes nothing.
                if (value == null || value == _language)
                {
                    return;
                }
                _language = value;
                var dict = new ResourceDictionary();
                // Assigning Source loads the XAML at once, and a pack URI must be absolute.
                dict.Source = new Uri(String.Format(LANGUAGE_PATH, _language.Name), UriKind.Absolute);
                // Find the old dictionary before adding the new one, since the new URI also
                // contains "DalbeDex.Resources" and would otherwise match.
                var oldDict = (from d in Application.Current.Resources.MergedDictionaries
                               where d.Source != null && d.Source.OriginalString.Contains("DalbeDex.Resources")
                               select d).FirstOrDefault();
                // The new dictionary is appended, so for matching keys it wins over earlier merged
                // dictionaries while the old one is still present.
                Application.Current.Resources.MergedDictionaries.Add(dict);
                // for live translation, raise an event.
                if (oldDict != null)
                {
                    var i = Application.Current.Resources.MergedDictionaries.IndexOf(oldDict);
                    Application.Current.Resources.MergedDictionaries.Remove(oldDict);
                }
                if(LanguageChanged != null)
                    LanguageChanged(Application.Current, new EventArgs());
            }
        }

        public static event EventHandler LanguageChanged;
        /// <summary>
        /// The match is exact and case-sensitive, so an unknown name such as "EN" leaves the
        /// current language as it is.
        /// </summary>
        public static void FromName(string name)
        {
            Language = _languages.FirstOrDefault(l => l.Name == name);
        }
    }
}
