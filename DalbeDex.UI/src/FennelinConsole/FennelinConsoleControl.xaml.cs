/*
 * An interactive console with two lists: one for print output and script echo, one for log
 * messages. Both lists are fed from the attached Platform's events, which are marshalled onto the
 * UI thread. Text typed in the input box is sent on Enter or Ctrl+Enter, echoed, run through
 * Platform.RunScript, and its result or exception is shown in the print list. Sent scripts go into
 * a capped history. Ctrl+Up and Ctrl+Down walk that history: the key-down handler swallows those
 * keys and the key-up handler moves through the entries. The Platform must be set before rows are
 * added, because formatting a row uses its Factory.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NLog;
using DalbeDex.Core;
using DalbeDex.Core.Events;
using DalbeDex.Modules;
using DalbeDex.Platforms;

namespace DalbeDex.UI.FennelinConsole
{
    /// <summary>
    /// Логика взаимодействия для FennelinConsoleControl.xaml
    /// </summary>
    public partial class FennelinConsoleControl : UserControl
    {
        #region Vars

        /// <summary>
        /// Eight spaces; inserted on Tab and passed to message formatting as the indent.
        /// </summary>
        private const string TAB = "        ";
        /// <summary>
        /// Maximum number of history entries kept; when it is exceeded the oldest entries are
        /// removed first.
        /// </summary>
        private const int HISTORY_COUNT = 50;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private class Row
        {
            public string Value { get; set; }

            public Brush Color { get; set; }
        }

        private readonly List<string> _history;
        /// <summary>
        /// Position of the history entry currently shown in the input box; -1 means the user is not
        /// browsing the history.
        /// </summary>
        private int _commandHistoryIndex;

        private Platform _platform;
        private readonly object _syncRoot;

        #endregion

        #region Binding

        public Platform Platform
        {
            get { return _platform; }
            set
            {
                // Assigning the same instance again returns early, which avoids subscribing the
                // handlers a second time.
                if (_platform == value)
                    return;

                // The handlers are detached from the old platform so that it stops writing into
                // this control.
                if (_platform != null)
                {
                    _platform.OnLog -= new MesasgeEventHandler(Platform_OnLog);
                    _platform.OnPrint -= new MesasgeEventHandler(Platform_OnPrint);
                }

                _platform = value;

                if (_platform != null)
                {
                    _platform.OnLog += new MesasgeEventHandler(Platform_OnLog);
                    _platform.OnPrint += new MesasgeEventHandler(Platform_OnPrint);
                }
            }
        }

        public List<string> History
        {
            get { return _history; }
        }

        public bool PrintScroll
        {
            get { return chPrintScroll.IsChecked == true; }
            set { chPrintScroll.IsChecked = value; }
        }

        public bool LogScroll
        {
            get { return chLogScroll.IsChecked == true; }
            set { chLogScroll.IsChecked = value; }
        }

        public bool SendOnEnter
        {
            // The setter selects one radio button or the other; false selects send-on-Ctrl+Enter.
            get { return rbtnSendOnEnter.IsChecked == true; }
            set
            {
                if (!value)
                    rbtnSendOnCtrlEnter.IsChecked = true;
                else
                    rbtnSendOnEnter.IsChecked = true;
            }
        }

        public double LogWidth
        {
            get { return colLog.Width.Value; }
            set { colLog.Width = new GridLength(value, GridUnitType.Pixel); }
        }

        #endregion

        #region Contructors

        public FennelinConsoleControl()
        {
            _syncRoot = new object();

            InitializeComponent();

            _history = new List<string>();
            _commandHistoryIndex = -1;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Platform events may be raised on other threads. Dispatcher.Invoke runs the action
        /// synchronously on the UI thread, and a call already on that thread runs the action
        /// directly.
        /// </summary>
        private void InvokeCurrentThread(Action action)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.Invoke(action);
            else
                action();
        }

        /// <summary>
        /// Prefixes "return " to a bare identifier or to a single call ending in ';', so that its
        /// value comes back from RunScript. For example, "foo" becomes "return foo" and "foo(1,
        /// 2);" becomes "return foo(1, 2);". "foo(1, 2)" without ';' and "x = 1" are left
        /// unchanged.
        /// </summary>
        private string FormatScript(string script)
        {
            var m = new Regex(@"^([0-9a-zA-Z_]+)(?:\s*\([^;]*\)?;)?$").Match(script);

            if (m.Success && m.Groups.Count > 1)
                script = "return " + script;

            return script;
        }

        /// <summary>
        /// The ListView's ScrollViewer is found once by searching the visual tree and is then
        /// cached in Tag for later calls.
        /// </summary>
        private void ScrollBottom(ListView listView)
        {
            ScrollViewer viewer = listView.Tag as ScrollViewer;

            if (viewer == null)
            {
                viewer = GetChild<ScrollViewer>(listView);
                listView.Tag = viewer;
            }

            viewer.ScrollToEnd();
        }

        /// <summary>
        /// A depth-first search that returns the first visual whose type is exactly T, not a
        /// subclass of it. ApplyTemplate is called first so that templated children exist even
        /// before the element has been rendered.
        /// </summary>
        private T GetChild<T>(System.Windows.Media.Visual element) where T : System.Windows.Media.Visual
        {
            if (element == null)
                return null;

            if (element.GetType() == typeof(T))
                return (T)element;

            (element as FrameworkElement)?.ApplyTemplate();

            T child = null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var visual = VisualTreeHelper.GetChild(element, i) as System.Windows.Media.Visual;
                child = GetChild<T>(visual);

                if (child != null)
                    break;
            }

            return child;
        }

        /// <summary>
        /// Joins the selected rows with "\n", using a Row's text rather than its type name, and
        /// puts the result on the clipboard. The selection is then cleared.
        /// </summary>
        private void Copy(ListView listView)
        {
            StringBuilder sb = new StringBuilder();

            foreach (object item in listView.SelectedItems)
            {
                if (sb.Length > 0)
                    sb.Append("\n");

                if (item is Row)
                    sb.Append(((Row)item).Value);
                else
                    sb.Append(item);
            }

            Clipboard.SetData(DataFormats.Text, sb.ToString());
            listView.SelectedItems.Clear();
        }

        private void AddRow(ListView listView, CheckBox checkBox, MesasgeEventArgs args)
        {
            string message = args.GetMessage(_platform.Factory, TAB, true);

            listView.Items.Add(new Row
            {
                Value = message,
                Color = args.IsError && FennelinApplication.Current.Context.User.Settings.ColorConsole ? Brushes.Red : Brushes.White
            });

            // The list scrolls to the newest row only while its auto-scroll checkbox is ticked.
            if (checkBox.IsChecked == true)
                ScrollBottom(listView);
        }

        private void Platform_OnPrint(object sender, MesasgeEventArgs args)
        {
            InvokeCurrentThread(() => AddRow(lvPrint, chPrintScroll, args));
        }

        private void Platform_OnLog(object sender, MesasgeEventArgs args)
        {
            InvokeCurrentThread(() => AddRow(lvLog, chLogScroll, args));
        }

        #endregion

        #region Events

        private void tbInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool isCtrlPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

            if (isCtrlPressed)
            {
                // Ctrl+Up and Ctrl+Down are swallowed here so that the caret does not move;
                // history navigation happens in the key-up handler.
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    e.Handled = true;
                    return;
                }
            }

            // Tab inserts spaces at the caret instead of moving focus out of the input box.
            if (e.Key == Key.Tab)
            {
                int caret = tbInput.CaretIndex;

                tbInput.Text = tbInput.Text.Insert(caret, TAB);
                tbInput.CaretIndex = caret + TAB.Length;

                e.Handled = true;
                return;
            }

            if (e.Key != Key.Return)
                return;
            
            // Enter sends only in the mode chosen by the radio buttons; in the other mode the key
            // inserts a line break at the caret instead.
            if ((rbtnSendOnEnter.IsChecked == true && !isCtrlPressed) || (rbtnSendOnCtrlEnter.IsChecked == true && isCtrlPressed))
            {
                string script = tbInput.Text.Trim().Trim('\n', '\r');

                if (script != string.Empty)
                {
                    // The script is echoed under a "<<" line before it runs, so its output appears
                    // below it.
                    AddRow(lvPrint, chPrintScroll, new MesasgeEventArgs("<<\n" + script));

                    // Re-sending the history entry currently on display does not add a duplicate;
                    // any other script is appended and browsing resets to -1.
                    if (_commandHistoryIndex < 0 || _history[_commandHistoryIndex] != script)
                    {
                        _history.Add(script);

                        while (_history.Count > HISTORY_COUNT)
                            _history.RemoveAt(0);

                        _commandHistoryIndex = -1;
                    }

                    try
                    {
                        object r = _platform.RunScript(FormatScript(script));

                        if (r != null)
                        {
                            // An integer result equal to RESULT_ERROR is not printed. Any other
                            // non-null result, including results of non-integer types, is printed
                            // as text.
                            if ((r as int?) != CoreModule.RESULT_ERROR)
                                AddRow(lvPrint, chPrintScroll, new MesasgeEventArgs(r.ToString()));
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                        // The inner exception is shown when there is one, and the outer exception
                        // is logged in full.
                        ex = ex.InnerException ?? ex;
                        AddRow(lvPrint, chPrintScroll, new MesasgeEventArgs(ex) { IsError = true });
                    }
                }

                // The input is cleared and the print list scrolled even when the trimmed script
                // was empty and nothing ran.
                tbInput.Text = string.Empty;
                ScrollBottom(lvPrint);
            }
            else
            {
                int caret = tbInput.CaretIndex;

                tbInput.Text = tbInput.Text.Insert(caret, "\r");
                tbInput.CaretIndex = caret + 1;
            }

            e.Handled = true;
        }

        private void tbInput_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                return;

            if (e.Key != Key.Up && e.Key != Key.Down)
                return;

            string current = tbInput.Text.Trim().Trim('\n', '\n');

            // With an empty input box, Ctrl+Up starts at the newest entry and Ctrl+Down moves on
            // only while browsing. Moving past the last entry resets the index to -1 and shows
            // nothing.
            if (string.IsNullOrEmpty(current))
            {
                if (e.Key == Key.Up)
                {
                    if (_commandHistoryIndex < 0)
                        _commandHistoryIndex = _history.Count - 1;
                }
                else
                {
                    if (_commandHistoryIndex >= 0)
                    {
                        _commandHistoryIndex += 1;

                        if (_commandHistoryIndex >= _history.Count)
                            _commandHistoryIndex = -1;
                    }
                    else
                        return;
                }
            }
            else if (_commandHistoryIndex >= 0 && _history[_commandHistoryIndex] == current)
            {
                switch (e.Key)
                {
                    case Key.Up: _commandHistoryIndex -= 1; break;
                    case Key.Down: _commandHistoryIndex += 1; break;
                }

                if (_commandHistoryIndex < 0)
                    _commandHistoryIndex = 0;

                if (_commandHistoryIndex >= _history.Count)
                    _commandHistoryIndex = _history.Count - 1;
            }
            else
                return;

            if (_commandHistoryIndex >= 0 && _commandHistoryIndex < _history.Count)
            {
                tbInput.Text = _history[_commandHistoryIndex];
                // The caret is placed at the end of the recalled text, and the surrounding scroll
                // area is moved to the bottom.
                tbInput.Select(tbInput.Text.Length, 0);
                tbInputScroll.ScrollToBottom();
                e.Handled = true;
            }
        }

        /// <summary>
        /// A right click copies the list's current selection and then clears it.
        /// </summary>
        private void ListView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Copy((ListView) sender);
        }

        private void btnPrintClear_MouseUp(object sender, MouseButtonEventArgs e)
        {
            lvPrint.Items.Clear();
        }

        private void btnLogClear_MouseUp(object sender, MouseButtonEventArgs e)
        {
            lvLog.Items.Clear();
        }

        private void btnPrintCopy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Copy(lvPrint);
        }

        private void btnLogCopy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Copy(lvLog);
        }

        #endregion
    }
}
