/*
 * Hosts a console control in a window that is hidden rather than destroyed on an ordinary close,
 * and keeps its options across sessions. On load, the user's saved console settings, if any, are
 * applied to the window and copied into the console's scroll, log width, send-on-enter and history
 * options through the wrapper properties. On every close attempt, whether the window is only
 * hidden or really closed, a fresh settings object is built from the current values and stored
 * back in the user's settings. Close(bool) picks between the two close paths by setting a flag
 * that Window_Closing reads.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using DalbeDex.Core;
using DalbeDex.Core.DataContexts.Users.Settings;
using DalbeDex.Platforms;

namespace DalbeDex.App.Forms
{
    /// <summary>
    /// Interaction logic for ConsoleWindow.xaml
    /// </summary>
    public partial class ConsoleWindow : Window
    {
        /// <summary>
        /// Starts true, so a plain Close() or the title-bar button only hides the window; only
        /// Close(false) lets it really close.
        /// </summary>
        private bool _hide = true;

        public ConsoleWindow()
        {
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        //-------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var settings = FennelinApplication.Current.Context.User.Settings.Console;
            if (settings == null)
                return;

            settings.ToWindow(this);

            PrintScroll = settings.PrintScroll;
            LogScroll   = settings.LogScroll;
            LogWidth    = settings.LogWidth;
            SendOnEnter = settings.SendOnEnter;

            if (settings.History != null)
                History.AddRange(settings.History);
        }
        //-------------------------------------
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // With the flag set, the close is cancelled and the window hidden, so the same
            // instance can be shown again; otherwise the console is detached from its platform
            // before the window goes away.
            if (_hide)
            {
                e.Cancel = true;
                this.Hide();
            }
            else
            {
                console.Platform = null;
            }

            // Runs on both paths, so the options are saved even when the window is only hidden;
            // History is copied into a new list so the stored settings do not share the console's
            // live list.
            FennelinApplication.Current.Context.User.Settings.Console = new ConsoleSettings(this)
            {
                PrintScroll = this.PrintScroll,
                LogScroll   = this.LogScroll,
                LogWidth    = this.LogWidth,
                SendOnEnter = this.SendOnEnter,
                History     = new List<string>(this.History)
            };
        }

        //-------------------------------------
        public void SetPlatform(Platform platform) => console.Platform = platform;
        //-------------------------------------
        public void Close(bool hide)
        {
            // Must be set before Close(), because Window_Closing reads it during that call; e.g.
            // Close(false) sets it to false and the window is truly closed, with the platform
            // detached.
            _hide = hide;

            Close();
        }

        #region Options
        //-------------------------------------
        public List<string> History => console.History;
        //-------------------------------------
        public bool PrintScroll
        {
            get => console.PrintScroll;
            set => console.PrintScroll = value;
        }
        //-------------------------------------
        public bool LogScroll
        {
            get => console.LogScroll;
            set => console.LogScroll = value;
        }
        //-------------------------------------
        public bool SendOnEnter
        {
            get => console.SendOnEnter;
            set => console.SendOnEnter = value;
        }
        //-------------------------------------
        public double LogWidth
        {
            get => console.LogWidth;
            set => console.LogWidth = value;
        }
        //-------------------------------------
        #endregion
    }
}
