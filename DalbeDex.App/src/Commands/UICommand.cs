/*
 * Extends the typed command with display data for UI binding: a caption, an icon and an alignment.
 * Setting DisplayNameConst ties the caption to a localization key. After that, each language
 * change reads the caption again from the localized resources and raises PropertyChanged for
 * DisplayName.
 */
using System;
using System.ComponentModel;
using System.Windows;
using FontAwesome.WPF;
using LAP = DalbeDex.Resources.LocalizableApp;

namespace DalbeDex.App.Commands
{
    public class UICommand<T> : Command<T>, IUICommand, INotifyPropertyChanged
    {
        private string _displayName;
        private string _displayNameConst;

        public UICommand(Action<T> execute, 
                         string displayName, FontAwesomeIcon icon, HorizontalAlignment align = HorizontalAlignment.Left, 
                         bool canExecute = true) : base(execute, canExecute)
        {
            DisplayName = displayName;
            Icon = icon;
            Align = align;
        }
 
        private void LocalizableApp_LanguageChanged(object sender, EventArgs e)
        {
            var dispName = LAP.Consts.GetString(_displayNameConst);
            // When the key has no localized text, the key itself is shown, so a key missing from
            // the resources appears on screen as the raw key string.
            DisplayName = string.IsNullOrEmpty(dispName) ? _displayNameConst : dispName;
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public string DisplayName {
            get => _displayName;
            set
            {
                _displayName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayName"));
            }
        }

        public string DisplayNameConst {
            get => _displayNameConst;
            set
            {
                _displayNameConst = value;
                // Unsubscribing first keeps repeated assignments from stacking handlers. A null or
                // empty key leaves the command unsubscribed.
                LAP.LanguageChanged -= LocalizableApp_LanguageChanged;
                if (!string.IsNullOrEmpty(_displayNameConst))
                LAP.LanguageChanged += LocalizableApp_LanguageChanged;
                // Calls the handler at once, so the caption reflects the current language without
                // waiting for the next change.
                LocalizableApp_LanguageChanged(null, null);

            }
        }

        public FontAwesomeIcon Icon { get; set; }

        public HorizontalAlignment Align { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
