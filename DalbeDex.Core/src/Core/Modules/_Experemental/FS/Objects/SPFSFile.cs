/*
 * Keeps one read-write FileStream open for a scripted object. The file comes from the Name
 * property, resolved through the file-system module, or, when Name is empty, from an open or save
 * dialog shown on the UI thread. Open closes any current stream, opens the new one in the FileMode
 * chosen by Mode, and reports through OnOpen with OK, or -3 when the dialog yields no name.
 * Subclasses use AfterOpen, BeforeClose and Stream to handle the contents. A separate directory
 * watcher raises OnChange when the named file's last-write time changes.
 */
using Microsoft.Win32;
using NLog;
using NLua;
using DalbeDex.Core.Modules._Experemental.Args;
using DalbeDex.Core.Modules._Experemental.Common;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.FS.Args;
using DalbeDex.Core.Modules._Experemental.SP;
using DalbeDex.Core.Platforms.Wrappers;
using DalbeDex.Core.Utils;
using DalbeDex.Core.Wrappers;
using System;
using System.IO;

namespace DalbeDex.Core.Modules._Experemental.FS.Objects
{
    public abstract class SPFSFile : SPObject
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly SP_ObjectProperty<int> _mode;
        private readonly SP_ObjectEventProperty _onOpen;
        private readonly SP_ObjectEventProperty _onClose;
        private readonly SP_ObjectProperty<string> _dialogCaption;
        private readonly SP_ObjectProperty<string> _dialogFilter;
        private readonly SP_ObjectEventProperty _onChange;

        protected string _dialogFileName;
        private FileStream _file;
        private FileSystemWatcher _watcher;

        /// <summary>
        /// Runs through BeginInvoke, so the caller returns before the user picks a file. The
        /// callback then gets FileName as it stands after ShowDialog, whether or not a file was
        /// chosen.
        /// </summary>
        public static void ShowFileDialog<T>(string caption, string filter, Action<string> callback) where T : FileDialog, new()
        {
            App.UITools.BeginInvoke(() =>
            {
                var dialog = new T();
                if (!caption.IsNullOrEmpty())
                    dialog.Title = caption;
                if(!filter.IsNullOrEmpty())
                    dialog.Filter = filter;
                dialog.ShowDialog(App.UITools.Main);
                callback(dialog.FileName);
            });
        }

        public SPFSFile(SP_Factory factory) :
            base(factory)
        {
            _mode = RegisterProperty<int>(nameof(Mode), 0);
            _onOpen = RegisterEventProperty(nameof(OnOpen), SPFSModule.FILE_ON_OPEN);
            _onClose = RegisterEventProperty(nameof(OnClose), SPFSModule.FILE_ON_CLOSE);
            _dialogCaption = RegisterProperty<string>(nameof(DialogCaption), null);
            _dialogFilter = RegisterProperty<string>(nameof(DialogFilter), null);
            _onChange = RegisterEventProperty(nameof(OnChange), SPFSModule.FILE_ON_CHANGE);

            Name.ValueChanging += (sender, args) =>
            {
                // Empty names are skipped because an empty Name is what makes Open fall back to a
                // dialog.
                if (!args.NewValue.IsNullOrEmpty())
                    Factory.SPFSModule.GetFullPath(args.NewValue);
            };
        }

        public void Open(LuaFunction callback)
        {
            // Releases any stream already open, so a repeated Open never leaks the previous
            // handle.
            CloseFile();
            if (Name.Value.IsNullOrEmpty())
            {
                // Modes that may open an existing file get an open dialog and creating modes get a
                // save dialog. Open returns at once, and OnOpen is raised later from
                // FileDialogCallback. An unknown mode throws before any dialog appears.
                switch (_mode.Value)
                {
                    case SPFSModule.FILE_MODE_OPEN:
                    case SPFSModule.FILE_MODE_CREATE_OR_OPEN:
                        ShowFileDialog<OpenFileDialog>(_dialogCaption.Value, _dialogFilter.Value, fn =>  FileDialogCallback(callback, fn));
                        break;
                    case SPFSModule.FILE_MODE_CREATE:
                    case SPFSModule.FILE_MODE_NEW:
                        ShowFileDialog<SaveFileDialog>(_dialogCaption.Value, _dialogFilter.Value, fn =>  FileDialogCallback(callback, fn)); 
                        break;
                    default:
                        throw SPErrModule.WrongProps("mode");
                }
            }
            else
            {
                // Opens synchronously and raises OnOpen with OK in the same call. If OpenFile
                // throws Busy, OnOpen is not raised.
                OpenFile(Factory.SPFSModule.GetFullPath(Name.Value));
                _onOpen.Raise(callback, SPModule.OK);
            }
        }

        public void Close(LuaFunction callback)
        {
            CloseFile();
            _onClose.Raise(callback);
        }

        public void StartWatch()
        {
            // Only one watcher exists at a time, so repeated calls do nothing until StopWatch.
            if (_watcher == null)
            {
                var lastWriteTime = DateTime.MinValue;
                // Watches the directory of the resolved Name, not a dialog-chosen file, and
                // filters events by comparing full paths.
                var fullPath = Factory.SPFSModule.GetFullPath(Name.Value);
                var path = Path.GetDirectoryName(fullPath);
                _watcher = new FileSystemWatcher(path);
                _watcher.EnableRaisingEvents = true;
                _watcher.NotifyFilter = NotifyFilters.LastWrite;
                _watcher.Changed += (sernder, args) =>
                {
                    var lwt = File.GetLastWriteTime(args.FullPath);
                    // The captured lastWriteTime removes duplicate Changed events: two
                    // notifications for one write with the same timestamp raise OnChange once.
                    if (args.FullPath == fullPath && lastWriteTime != lwt)
                    {
                        lastWriteTime = lwt;
                        _onChange.Raise(null);
                    }
                };
            }
        }

        public void StopWatch()
        {
            if (_watcher != null)
            {
                _watcher.Dispose();
                // Clearing the field lets a later StartWatch create a fresh watcher.
                _watcher = null;
            }
        }

        protected virtual void AfterOpen(FileStream file)
        {
        }

        protected virtual void BeforeClose(FileStream file)
        {
        }

        private void FileDialogCallback(LuaFunction callback, string fileName)
        {
            if (fileName.IsNullOrEmpty())
                _onOpen.Raise(callback, -3);
            else
            {
                _dialogFileName = fileName;
                OpenFile(fileName);
                _onOpen.Raise(callback, SPModule.OK);
            }
        }

        /// <summary>
        /// OPEN fails if the file is missing, CREATE truncates, CREATE_OR_OPEN keeps existing
        /// content and NEW fails if the file exists. Both failures are IOExceptions and become Busy
        /// below.
        /// </summary>
        protected void OpenFile(string fileName)
        {
            FileMode mode;
            switch (_mode.Value)
            {
                case SPFSModule.FILE_MODE_OPEN:
                    mode = FileMode.Open;
                    break;
                case SPFSModule.FILE_MODE_CREATE:
                    mode = FileMode.Create;
                    break;
                case SPFSModule.FILE_MODE_CREATE_OR_OPEN:
                    mode = FileMode.OpenOrCreate;
                    break;
                case SPFSModule.FILE_MODE_NEW:
                    mode = FileMode.CreateNew;
                    break;
                default:
                    throw SPErrModule.WrongProps("mode");
            }
            try
            {
                _file = new FileStream(fileName, mode, FileAccess.ReadWrite);
                // AfterOpen runs inside the try, so an IOException thrown by a subclass is also
                // reported as Busy, with _file already assigned.
                AfterOpen(_file);
            }
            catch (IOException e)
            {
                logger.Error(e);
                throw SPErrModule.Busy(Name.Value);
            }
        }

        protected void CloseFile()
        {
            if (_file != null)
            {
                // BeforeClose runs before Flush, so a subclass can still write pending data.
                BeforeClose(_file);
                try
                {
                    // BeforeClose may have closed the stream itself to rewrite the file.
                    if (_file.CanWrite)
                    {
                        _file.Flush();
                        _file.Close();
                    }
                    // Reached only if Flush and Close succeed. If they throw, the error is logged
                    // and _file stays set.
                    _file = null;
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
            }
            // Cleared even when no stream was open, so a stale dialog name never outlives a close.
            _dialogFileName = null;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Closes the file before stopping the watcher, and only after the base object is
            // disposed.
            CloseFile();
            StopWatch();
        }

        public SP_ObjectProperty<int> Mode => _mode;

        public SP_ObjectEventProperty OnOpen => _onOpen;

        public SP_ObjectEventProperty OnClose => _onClose;

        public SP_ObjectProperty<string> DialogCaption => _dialogCaption;

        public SP_ObjectProperty<string> DialogFilter => _dialogFilter;

        public SP_ObjectEventProperty OnChange => _onChange;

        /// <summary>
        /// Null while no file is open or after a successful close.
        /// </summary>
        protected FileStream Stream => _file;
    }
}
