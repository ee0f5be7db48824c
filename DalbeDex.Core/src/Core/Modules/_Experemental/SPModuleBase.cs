using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Platforms;

namespace DalbeDex.Core.Modules._Experemental
{
    /// <summary>
    /// Base of the SP modules: a platform module that also knows the factory of the objects.
    /// </summary>
    public abstract class SPModuleBase : PlatformModule
    {
        private readonly SP_Factory _factory;

        public SPModuleBase(Platform platform, SP_Factory factory)
            : base(platform)
        {
            _factory = factory;
        }

        public SP_Factory Factory
        {
            get { return _factory; }
        }
    }
}
