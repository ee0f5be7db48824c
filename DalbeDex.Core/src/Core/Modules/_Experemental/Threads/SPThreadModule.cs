/*
 * Builds the SP_THREAD_TIMER object type over the shared factory, and publishes ON_TICK, the event
 * id that timers raise OnTick with.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Events;
using DalbeDex.Core.Modules._Experemental.Threads.Objects;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Modules._Experemental.Threads
{
    /// <summary>
    /// Timers for scripts: the SP_THREAD_TIMER type and its tick event.
    /// </summary>
    [PlatformModule(13)]
    public class SPThreadModule : SPModuleBase
    {
        /// <summary>
        /// A timer's period has passed.
        /// </summary>
        [PlatformConst(19)]
        public static readonly int ON_TICK = SPEventModule.NewHndl("SP_THREAD_ON_TICK");

        #region SPObjects

        private readonly SPObjType<SP_THREAD_TIMER> _spTimerType;

        public SPObjType<SP_THREAD_TIMER> SPTimerType => _spTimerType;

        #endregion

        public SPThreadModule(Platform platform, SP_Factory factory)
            : base(platform, factory)
        {
            // The type is created once per module, on the factory passed to SPModuleBase.
            _spTimerType = new SPObjType<SP_THREAD_TIMER>(Factory);
        }
    }
}
