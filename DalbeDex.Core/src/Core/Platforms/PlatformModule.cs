/*
 * Base class for modules that stores the Platform given at construction and provides an
 * overridable Dispose that does nothing.
 */
using System;

namespace DalbeDex.Core.Platforms
{
    public abstract class PlatformModule : IDisposable
    {
        readonly Platform _platform;

        public PlatformModule(Platform platform)
        {
            _platform = platform;
        }

        public Platform Platform
        {
            get { return _platform; }
        }

        public virtual void Dispose()
        {
            
        }
    }
}
