/*
 * Base for modules that reach elements owned by other platform modules. Add registers those
 * modules, and GetElement asks each one in the order added for the handle. It returns the first
 * match and throws the exception built by List.NoHandleException when none holds the handle.
 */
using DalbeDex.Luas;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalbeDex.Platforms
{
    public abstract class PlatformUtilModule : PlatformModule
    {
        private readonly List<PlatformModule> _modules;

        public PlatformUtilModule(Platform platform) : base(platform)
        {
            _modules = new List<PlatformModule>();
        }

        public void Add(params PlatformModule[] modules)
        {
            // A null array is ignored, and adding the same module twice keeps both entries.
            if(modules != null)
            {
                foreach(var m in modules)
                {
                    _modules.Add(m);
                }
            }
        }

        public T GetElement<T>(int handle) where T : LuaElement
        {
            if (_modules != null)
            {
                foreach (var m in _modules)
                {
                    if (m.Handles.Contains<T>(handle))
                    {
                        return m.Handles.Get<T>(handle);
                    }
                }
            }
            throw List.NoHandleException<T>(handle);
        }
    }
}
