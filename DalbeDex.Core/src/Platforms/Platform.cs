/*
 * Hosts the Lua runtime for one device context. It owns the thread queue that runs scripts, the
 * list of registered modules and an SPFactory. The constructor registers the built-in modules in a
 * fixed order. Start starts the queue and then queues the index script; Stop stops the queue,
 * clears every module and disposes the factory. Every script entry point checks the queue's
 * validity and returns null, or an empty string, instead of touching Lua when it is not valid.
 * Print and Log messages leave only through the OnPrint and OnLog events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using NLog;
using NLua;
using DalbeDex.Core.DataContexts.Objects.Devices;
using DalbeDex.Core.Events;
using DalbeDex.Core.Luas;
using DalbeDex.Core.Modules._Experemental.Common;
using DalbeDex.Core.Platforms;
using DalbeDex.Core.Utils;
using DalbeDex.Luas;
using DalbeDex.Modules;
using DalbeDex.Threading;
using DalbeDex.Utils;

namespace DalbeDex.Platforms
{
    public class Platform
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Relative to the context folder; Start queues it as the first script.
        /// </summary>
        private const string INDEX = "lua/index.lua";

        private readonly object _syncRoot;
        private readonly DeviceContext _context;
        private readonly IPlatfomControl _control;
        private readonly LuaThreadQueue _lua;
        private readonly List<PlatformModule> _modules;
        private CoreModule _core;
        private PlatformSettingsModule _settings;
        private IOModule _io;
        private GraphicsModule _graphics;
        private readonly SPFactory _factory;

        public Platform(DeviceContext context, IPlatfomControl control)
        {
            _context = context;
            _control = control;
            _syncRoot = new object();
            _lua = new LuaThreadQueue(this);
            _modules = new List<PlatformModule>();
            _factory = new SPFactory(this);

            // Runs last because the modules take this instance and RegisterModule needs _modules
            // to exist already.
            Init();
        }

        #region Properties

        public DeviceContext Context
        {
            get { return _context; }
        }
        public IPlatfomControl Control
        {
            get { return _control; }
        }
        /// <summary>
        /// Returns the live list, so a caller's changes affect Stop's clearing loop.
        /// </summary>
        public List<PlatformModule> Modules
        {
            get { return _modules; }
        }
        public PlatformSettingsModule Settings
        {
            get { return _settings; }
        }
        public IOModule IO
        {
            get { return _io; }
        }
        public GraphicsModule Graphics
        {
            get { return _graphics; }
        }
        public ResourceModule Resources
        {
            get;
            private set;
        }
        public SPFactory Factory
        {
            get { return _factory; }
        }

        #endregion

        #region Methods

        public void RegisterModule(PlatformModule module)
        {
            // Appends without a duplicate check; registration order is kept.
            _modules.Add(module);
        }

        public async Task Start()
        {
            // The index file is queued only after the queue has started, because AddFile returns
            // null without queuing while IsValid is false.
            await _lua.Start();
            AddFile(INDEX);
        }

        public async Task Stop()
        {
            // The finally block clears module handles even when stopping the queue throws; the
            // exception still propagates, and the factory is then not disposed.
            try
            {
                await _lua.Stop();
            }
            finally
            {
                foreach (var module in _modules)
                {
                    module.Clear();
                }
            }

            try
            {
                // A failure while disposing the factory is logged and swallowed, so Stop
                // completes.
                _factory.Dispose();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "On stop factory");
            }
        }

        public IThreadQueueTask AddAction(Action action)
        {
            // Each queue entry point returns null instead of throwing when the queue is not valid,
            // so callers must handle a null task or result.
            if (_lua.IsValid() == false)
                return null;

            return _lua.AddAction(action);
        }

        public IThreadQueueTask AddFunction(LuaFunction func, params object[] args)
        {
            if (_lua.IsValid() == false)
                return null;

            return _lua.AddFunction(func, args);
        }
        public IThreadQueueTask AddFunctionConvert(LuaFunction func, Func<object, object> convert, Func<object[]> args)
        {
            if (_lua.IsValid() == false)
                return null;

            return _lua.AddFunctionConvert(func, convert, args);
        }
        public IThreadQueueTask AddFile(string fileName)
        {
            if (_lua.IsValid() == false)
                return null;

            // File names are resolved against the context folder before they reach the queue.
            return _lua.AddFile(_context.Folder.GetPath(fileName));
        }
        public object RunFile(string fileName)
        {
            if (_lua.IsValid() == false)
                return null;

            return _lua.RunFile(_context.Folder.GetPath(fileName));
        }
        public object RunFunction(LuaFunction func, params object[] args)
        {
            if (_lua.IsValid() == false)
                return null;

            return _lua.RunFunction(func, args);
        }
        public object RunScript(string script)
        {
            if (_lua.IsValid() == false)
                return null;

            return _lua.RunScript(script);
        }

        public LuaTable NewTable()
        {
            if (_lua.IsValid() == false)
                return null;

            // Creates an empty table by evaluating "return {}" in Lua; a result that is not a
            // LuaTable yields null.
            return RunScript("return {}") as LuaTable;
        }

        public string GetStackTrace()
        {
            if (_lua.IsValid() == false)
                return string.Empty;

            // Asks the Lua side for frame tables and reads their source, name and currentline
            // fields to build one text line per frame.
            var contexts = LuaHelper.ToArray<LuaTable>(RunScript("return __SP_StackTrace()") as LuaTable);
            var stackTrackMesssage = string.Empty;
            if (contexts != null)
            {
                for (int i = 0; i < contexts.Length; i++)
                {
                    var fileName = LuaHelper.GetString(contexts[i], "source");
                    // A Lua source starting with '@' is a file name. The '@' and the context
                    // folder path are removed, and both slash kinds are turned into the platform
                    // separator.
                    if (!fileName.IsNullOrEmpty() && fileName[0] == '@')
                    {
                        fileName = fileName.Substring(1)
                            .Replace(this.Context.Folder.GetPath(), string.Empty)
                            .Replace('\\', Path.DirectorySeparatorChar)
                            .Replace('/', Path.DirectorySeparatorChar);
                    }
                    var functionName = LuaHelper.GetString(contexts[i], "name");
                    var currentLine = LuaHelper.GetInt32(contexts[i], "currentline");

                    var message = string.Empty;

                    if (!functionName.IsNullOrEmpty())
                        message += functionName;

                    // "=[C]" marks a C function frame, which gets only its function name, as does
                    // a frame with no source. A line number is appended only when it is not
                    // negative.
                    if (!fileName.IsNullOrEmpty() && fileName != "=[C]")
                    {
                        if (message != string.Empty)
                            message += " ";

                        message += fileName;

                        if (currentLine.HasValue && currentLine.Value >= 0)
                            message += string.Format(":{0}", currentLine.Value);
                    }

                    if (stackTrackMesssage != string.Empty)
                        stackTrackMesssage += "\n";

                    stackTrackMesssage += "    at " + message;

                }
            }
            return stackTrackMesssage;
        }

        #endregion

        #region Logging

        public event MesasgeEventHandler OnLog;
        public event MesasgeEventHandler OnPrint;

        public void Print(params object[] args)
        {
            // While the queue is not valid, messages are dropped without raising any event.
            if (_lua.IsValid() == true)
                OnPrint?.Invoke(this, new MesasgeEventArgs(args));
        }
        public void Log(params object[] args)
        {
            if (_lua.IsValid() == true)
                OnLog?.Invoke(this, new MesasgeEventArgs(args));
        }
        public void LogError(params object[] args)
        {
            if (_lua.IsValid() == true)
                OnLog?.Invoke(this, new MesasgeEventArgs(args) { IsError = true });
        }

        #endregion

        #region Init

        private void Init()
        {
            // Keeps typed references in fields for the module properties; GraphicsModule is
            // registered last.
            RegisterModule(_core = new CoreModule(this));
            RegisterModule(_settings = new PlatformSettingsModule(this));
            RegisterModule(_io = new IOModule(this));
            RegisterModule(Resources = new ResourceModule(this));
            RegisterModule(new SwTimerModule(this));
            RegisterModule(new ThreadingModule(this));

            RegisterModule(_graphics = new GraphicsModule(this));
        }

        #endregion
    }
}
