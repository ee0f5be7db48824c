/*
 * Base class for platform modules: it holds the owning Platform and a list of Lua handles.
 * Platform.Stop calls Clear, which empties the handles. Register is a hook run after the module's
 * members are registered, and Dispose does nothing by default.
 */
using System;
using NLua;
using DalbeDex.Luas;

namespace DalbeDex.Platforms
{
    public abstract class PlatformModule : IDisposable
    {
        private readonly Platform _platform;
        private readonly LuaHandleList _handles;

        public PlatformModule(Platform platform)
        {
            _handles = new LuaHandleList();
            _platform = platform;
        }

        /// <summary>
        /// Overrides that skip base.Clear leave the handles in place.
        /// </summary>
        public virtual void Clear()
        {
            _handles.Clear();
        }

        public Platform Platform
        {
            get { return _platform; }
        }
        public LuaHandleList Handles
        {
            get { return _handles; }
        }

        /// <summary>
        /// Runs after the module's members are registered in the Lua state.
        /// </summary>
        public virtual void Register(Lua lua)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
