/*
 * Lets Lua scripts run handlers from System.Threading timers. TaskCreate stores a ThreadingTask
 * with its delay and period under a handle. TaskOnce or TaskStart then arm it, and TaskStop or
 * TaskRemove disarm it. Each tick passes the handler to Platform.AddFunction and ignores its
 * result. Timeout is a standalone one-shot that needs no handle.
 */
using NLua;
using DalbeDex.Core.Luas;
using DalbeDex.Luas;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using DalbeDex.Platforms.Utils;
using DalbeDex.Threading;
using DalbeDex.Utils;
using System.Threading;

namespace DalbeDex.Modules
{
    [PlatformModule(11)]
    public class ThreadingModule : PlatformModule
    {
        private class ThreadingTask : LuaElement
        {
            private readonly Platform _platform;
            private readonly LuaFunction _handler;
            private int _delay;
            private int _period;
            private bool _once;
            private Timer _timer;

            public ThreadingTask(Platform platform, LuaFunction handler, LuaTableWrapper settings)
            {
                _platform = platform;
                _handler = handler;
                Update(settings);
            }

            public void Update(LuaTableWrapper settings)
            {
                // A null table keeps the current values. At construction those are 0 and 0, and a
                // zero period makes the timer fire only once, right away.
                if (settings == null)
                {
                    return;
                }
                // New values take effect only at the next Once or Start, because a running timer
                // keeps its old schedule.
                _delay = settings.GetInt32("delay") ?? 0;
                // An absent period defaults to int.MaxValue milliseconds, about 24.8 days, so such
                // a task in practice fires once.
                _period = settings.GetInt32("period") ?? int.MaxValue;
            }

            public void Once()
            {
                // Stopping first keeps at most one timer per task, so repeated Once or Start calls
                // restart the timer rather than stack new ones.
                Stop();
                _once = true;
                _timer = new Timer(TimerFunction, null, _delay, _period);
            }

            public void Start()
            {
                Stop();
                _once = false;
                _timer = new Timer(TimerFunction, null, _delay, _period);
            }

            public void Stop()
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }

            public override void Dispose()
            {
                Stop();
            }

            private void TimerFunction(object state)
            {
                _platform.AddFunction(_handler);
                // In once mode the timer is disposed after its first tick, whatever the period.
                if (_once)
                {
                    Stop();
                }
            }
        }

        public ThreadingModule(Platform platform) : base(platform)
        { }

        public ThreadingModule() : this(null)
        { }

        [PlatformFunction(87)]
        public int TaskCreate(LuaFunction handler, LuaTableWrapper settings)
        {
            return Handles.Add(new ThreadingTask(Platform, handler, settings)).Handle;
        }

        [PlatformFunction(96)]
        public void TaskOnce(int handle)
        {
            Handles.Get<ThreadingTask>(handle).Once();
        }

        [PlatformFunction(105)]
        public void TaskStart(int handle)
        {
            Handles.Get<ThreadingTask>(handle).Start();
        }

        [PlatformFunction(114)]
        public void TaskStop(int handle)
        {
            Handles.Get<ThreadingTask>(handle).Stop();
        }

        [PlatformFunction(123)]
        public void TaskRemove(int handle)
        {
            Handles.Get<ThreadingTask>(handle).Stop();
            Handles.Remove<ThreadingTask>(handle);
        }

        [PlatformFunction(134)]
        public void Timeout(LuaFunction function, int delay)
        {
            Timer timer = null;
            // The callback captures timer so it can dispose it after the single run. The
            // null-conditional covers a callback that runs before the assignment completes.
            timer = new Timer(state =>
            {
                Platform.AddFunction(function);
                timer?.Dispose();
            }, null, delay, System.Threading.Timeout.Infinite);
        }
    }
}
