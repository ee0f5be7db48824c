/*
 * Runs Lua handlers on repeating System.Threading timers, each kept as a TimerElement under an
 * integer handle. Add, Update and Remove take that handle, and a handler stops its own timer by
 * returning true.
 */
using NLog;
using NLua;
using DalbeDex.Luas;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using DalbeDex.Platforms.Utils;
using DalbeDex.Threading;
using System;
using System.Threading;

namespace DalbeDex.Modules
{
    [PlatformModule(10)]
    public class SwTimerModule : PlatformModule
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private class TimerElement : LuaElement
        {
            private Timer _timer;

            public TimerElement(SwTimerModule module, LuaFunction handler, int dueTime, int period)
            {
                // Each tick hands the handler to Platform.AddFunction and awaits its result, and a
                // true result removes this timer's handle. Exceptions go to NLog and the platform
                // log and are not rethrown, so the timer keeps ticking after a failure.
                _timer = new Timer(async state =>
                {
                    try
                    {
                        var task = module.Platform.AddFunction(handler);
                        if (task != null)
                        {
                            if ((await task.Wait()) is bool result && result)
                            {
                                module.Remove(Handle);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                        module.Platform.LogError(ex);
                    }
                }, null, dueTime, period);
            }

            public override void Dispose()
            {
                // Nulling the field makes a second Dispose do nothing.
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }

            public Timer Timer => _timer;
        }

        public SwTimerModule(Platform platform) : base(platform)
        { }

        public SwTimerModule() : this(null)
        { }

        [PlatformFunction(72)]
        public int Add(LuaFunction handler, int dueTime, int period)
        {
            return Handles.Add(new TimerElement(this, handler, dueTime, period)).Handle;
        }

        [PlatformFunction(83)]
        public void Update(int handle, int dueTime, int period)
        {
            // Timer.Change reschedules the existing timer in place; a period of Timeout.Infinite
            // (-1) makes it fire only once more.
            Handles.Get<TimerElement>(handle).Timer.Change(dueTime, period);
        }

        [PlatformFunction(92)]
        public void Remove(int handle)
        {
            Handles.Remove<TimerElement>(handle);
        }
    }
}
