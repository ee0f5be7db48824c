/*
 * Exposes repeating timers to Lua. Each timer is stored in the platform handle table, and its
 * integer handle goes back to the script for later Update and Remove calls. A timer tick runs the
 * Lua handler, and a result of true disposes the timer and frees its handle. All handle-table
 * access happens under the platform's SyncRoot lock.
 */
using System.Threading;
using NLua;
using DalbeDex.Core.Platforms;
using DalbeDex.Core.Reflection.Attributes;

namespace DalbeDex.Core.Modules
{
    [PlatformModule]
    public class SwTimerModule : PlatformModule
    {
        public SwTimerModule(Platform platform)
            : base(platform)
        {
        }

        [PlatformFunction]
        public int Add(LuaFunction handler, int dueTime, int period)
        {
            lock (Platform.SyncRoot)
            {
                // The handle is reserved first with no instance, so the timer callback can capture
                // handleState and remove its own handle.
                var handleState = Platform.Handles.Add(null);
                handleState.Instance = new Timer(state =>
                {
                    var result = Platform.RunFunction(handler);
                    // Only a boolean true removes the timer; nil, false or any other returned
                    // value keeps it running.
                    if (result as bool? == true)
                    {
                        Remove(handleState.Handle);
                    }
                }, null, dueTime, period);
                return handleState.Handle;
            }
        }

        [PlatformFunction]
        public void Update(int handle, int dueTime, int period)
        {
            lock (Platform.SyncRoot)
            {
                // The as-cast gives null when the handle holds something other than a Timer, and
                // the call then does nothing.
                var timer = Platform.Handles[handle] as Timer;
                if (timer != null)
                {
                    timer.Change(dueTime, period);
                }
            }
        }

        [PlatformFunction]
        public void Remove(int handle)
        {
            lock (Platform.SyncRoot)
            {
                var timer = Platform.Handles[handle] as Timer;
                if (timer != null)
                {
                    // The timer is disposed before its handle is released, so it schedules no
                    // further ticks.
                    timer.Dispose();
                    Platform.Handles.Remove(handle);
                }
            }
        }
    }
}
