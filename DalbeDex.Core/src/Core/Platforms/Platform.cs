/*
 * Hosts a Lua scripting runtime for one device. The constructor builds the device file store, a
 * shared lock object and a fixed set of platform modules once. Start then creates a fresh LuaState
 * and handle list and registers those module instances into it. Stop disposes the state and
 * handles and clears settings, and Dispose just calls Stop. The Run methods forward to the current
 * state and turn exceptions into a log entry plus CoreModule.RESULT_ERROR instead of throwing.
 */
using System;
using DalbeDex.Core.Modules;
using DalbeDex.Core.Luas;
using DalbeDex.Resources;
using NLua;
using NLua.Exceptions;
using DalbeDex.Core.Services.Files;

namespace DalbeDex.Core.Platforms {
    public class Platform : IDisposable {
        public event EventHandler BeforeStart;
        public event EventHandler OnStart;

        private readonly object _syncRoot;
        private readonly CoreModule _core;
        private readonly IOModule _iom;
        private readonly PlatformSettingsModule _settings;
        private readonly SwTimerModule _swTimers;
        private readonly ThreadingModule _threading;
        private readonly ResourceModule _resources;
        private LuaState _state;
        private LuaHandleList _handles;
        private readonly DeviceFiles _io;
        private readonly string _deviceId;

        public Platform(String deviceId, string aa) {
            _deviceId = deviceId;

            _io = new DeviceFiles(deviceId);

            _syncRoot = new object();
            // A handle list is made here so Handles is non-null before the first Start, which
            // replaces it.
            _handles = new DalbeDex.Core.Luas.LuaHandleList(this);

            _core = new CoreModule(this);
            _settings = new PlatformSettingsModule(this);

            _swTimers = new SwTimerModule(this);
            _threading = new ThreadingModule(this);
            _resources = new ResourceModule(this);
            _iom = new IOModule(this, _io);
        }

        public void Dispose() {
            Stop();
        }

        public void Start() {
            if (BeforeStart != null)
                BeforeStart(this, EventArgs.Empty);

            // Stop runs after BeforeStart, so those handlers still see the previous state; calling
            // Start again disposes the old state and handles before building new ones.
            Stop();

            _handles = new DalbeDex.Core.Luas.LuaHandleList(this);
            // The lock made in the constructor goes to every new state, so SyncRoot stays the same
            // object across restarts.
            _state = new LuaState(_syncRoot, _io);

            // The same module instances are registered again on each Start.
            _state.RegisterModule(_core);
            _state.RegisterModule(_iom);
            _state.RegisterModule(_settings);
            _state.RegisterModule(_swTimers);
            _state.RegisterModule(_threading);
            _state.RegisterModule(_resources);

            // OnStart fires only after the built-in modules are registered, so its handlers can
            // add more through RegisterModule.
            if (OnStart != null)
                OnStart(this, EventArgs.Empty);
        }

        public void Stop() {
            _settings.Clear();
 
            if (_state != null) {
                _state.Dispose();
                _state = null;
            }

            // The disposed list is not set to null, so Handles returns it after Stop until the
            // next Start.
            if (_handles != null)
                _handles.Dispose();
        }

        /// <summary>
        /// Uses _state directly, so this throws NullReferenceException before Start or after Stop,
        /// as do IsGlobal and the Run methods.
        /// </summary>
        public void RegisterModule(PlatformModule module) {
            _state.RegisterModule(module);
        }

        public Boolean IsGlobal(string name) {
            return _state.IsGlobal(name);
        }

        public Object RunFile(string fileName) {
            try {
                return _state.RunFile(fileName);
            } catch (Exception ex) {
                return HandleException(ex);
            }
        }

        public Object RunFunction(LuaFunction func, params object[] args) {
            try {
                return _state.RunFunction(func, args);
            } catch (Exception ex) {
                return HandleException(ex);
            }
        }

        public void RunFunctionAsync(LuaFunction func, params object[] args) {
            // The callback only logs errors; the result is discarded.
            _state.RunFunctionAsync((error, result) => {
                if (error != null)
                    HandleException(error);
            }, func, args);
        }

        public Object RunScript(string script) {
            try {
                return _state.RunScript(script);
            } catch (Exception ex) {
                return HandleException(ex);
            }
        }

        public LuaTable NewTable() {
            return (LuaTable)RunScript("return {}");
        }

        private Object HandleException(Exception ex) {
            // For script errors the text is logged with any inner exception appended on a new
            // line; other exceptions go to Log as exception objects.
            if (ex is LuaScriptException) {
                String s = ex.ToString();

                if (ex.InnerException != null)
                    s += "\r\n" + ex.InnerException;

                _core.Log(s);
            }
            else {
                _core.Log(ex);
            }
            
            return CoreModule.RESULT_ERROR;
        }

        public Object SyncRoot { get { return _syncRoot; } }
        public CoreModule Core { get { return _core; } }
        public PlatformSettingsModule Settings { get { return _settings; } }
        public LuaHandleList Handles { get { return _handles; } }
        public ResourceModule Resources { get { return _resources; } }
        public IOModule IO { get { return _iom; } }
        public String DeviceId { get { return _deviceId; } }

        /// <summary>
        /// Null before Start and after Stop.
        /// </summary>
        public LuaState State { get { return _state; } }
    }
}
