/*
 * Lets Lua scripts run a function on a thread-pool timer: repeatedly, once per start, or as a
 * plain delay. TaskCreate wraps the handler and its settings table in a task stored in the
 * platform handle table and returns the handle. TaskOnce, TaskStart, TaskStop and TaskRemove look
 * the task up under SyncRoot and act only if the handle holds a task. A task keeps at most one
 * timer and replaces it on each start. Timeout creates a single-fire timer with no handle.
 */
using System;
using NLua;
using DalbeDex.Core.Platforms;
using DalbeDex.Core.Reflection.Attributes;
using DalbeDex.Core.Utils;

namespace DalbeDex.Core.Modules
{
    [PlatformModule]
    public class ThreadingModule : PlatformModule
    {
        public ThreadingModule(Platform platform)
            : base(platform)
        {
            
        }

        [PlatformFunction]
        public int TaskCreate(LuaFunction handler, LuaTable settings)
        {
            lock (Platform.SyncRoot)
            {
                // The handle is reserved with no instance and filled in afterwards, both steps
                // inside the lock.
                var handle = Platform.Handles.Add(null);
                handle.Instance = new ThreadingTask(Platform, handler, settings);
                return handle.Handle;
            }
        }

        [PlatformFunction]
        public void TaskOnce(int handle)
        {
            lock (Platform.SyncRoot)
            {
                var task = Platform.Handles[handle] as ThreadingTask;
                if (task != null)
                {
                    task.Once();
                }
            }
        }

        [PlatformFunction]
        public void TaskStart(int handle)
        {
            lock (Platform.SyncRoot)
            {
                var task = Platform.Handles[handle] as ThreadingTask;
                if (task != null)
                {
                    task.Start();
                }
            }
        }

        [PlatformFunction]
        public void TaskStop(int handle)
        {
            lock (Platform.SyncRoot)
            {
                var task = Platform.Handles[handle] as ThreadingTask;
                if (task != null)
                {
                    task.Stop();
                }
            }
        }

        [PlatformFunction]
        public void TaskRemove(int handle)
        {
            lock (Platform.SyncRoot)
            {
                var task = Platform.Handles[handle] as ThreadingTask;
                if (task != null)
                {
                    // Stopping the task first disposes its timer, so the handler no longer fires
                    // once the handle is released.
                    task.Stop();
                    Platform.Handles.Remove(handle);
                }
            }
        }

        [PlatformFunction]
        public void Timeout(LuaFunction function, int delay)
        {
            // The variable is declared before the timer is assigned so the callback can capture it
            // and dispose its own timer. The null check covers a tick that arrives before the
            // assignment completes.
            System.Threading.Timer timer = null;

            // The timer has no period, so it fires a single tick. No handle is kept, so the timeout
            // cannot be cancelled.
            timer = new System.Threading.Timer(state =>
            {
                Platform.RunFunction(function);

                if (timer != null) timer.Dispose();
            }, null, delay, System.Threading.Timeout.Infinite);
        }

        private class ThreadingTask : IDisposable
        {
            private readonly Platform _platform;
            private readonly LuaFunction _handler;
            /// <summary>
            /// Delay and period are in milliseconds and passed straight to Timer; _once makes the
            /// tick callback stop the timer after its first run.
            /// </summary>
            private int _delay;
            private int _period;
            private bool _once;

            private System.Threading.Timer _timer;

            public ThreadingTask(Platform platform, LuaFunction handler, LuaTable settings)
            {
                _platform = platform;
                _handler = handler;

                Update(settings);
            }

            public void Update(LuaTable settings)
            {
                // With a null table both fields stay 0, and a period of 0 makes
                // System.Threading.Timer fire only once.
                if (settings == null) return;

                _delay = LuaHelper.GetInt32(settings, "delay") ?? 0;
                // A missing period falls back to int.MaxValue milliseconds, about 24.8 days. For
                // example, {delay=500} runs at 500 ms and then not again for that long.
                _period = LuaHelper.GetInt32(settings, "period") ?? int.MaxValue;
            }

            public void Once()
            {
                // Any existing timer is disposed first, so a task never has two timers ticking.
                Stop();

                _once = true;
                _timer = new System.Threading.Timer(TimerFunction, null, _delay, _period);
            }

            public void Start()
            {
                Stop();

                _once = false;
                _timer = new System.Threading.Timer(TimerFunction, null, _delay, _period);
            }

            public void Stop()
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }

            public void Dispose()
            {
                Stop();
            }

            private void TimerFunction(object state)
            {
                _platform.RunFunction(_handler);

                // In once mode the first tick tears the timer down even if a period is set; with
                // delay 100 and period 1000, the handler runs only at 100 ms.
                if (_once) Stop();
            }
        }
    }
}
