using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using NLog;
using NLua;
using DalbeDex.Core.Platforms.Wrappers;
using DalbeDex.Modules;
using DalbeDex.Platforms;

namespace DalbeDex.Threading
{
    /// <summary>
    /// One Lua state on its own thread. Queued actions, functions and files run there in order;
    /// a Run call from another thread waits for its turn, from the Lua thread it runs at once.
    /// </summary>
    public class LuaThreadQueue
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private class ThreadQueueTask : IThreadQueueTask
        {
            private readonly Func<Lua, object> _work;
            private readonly object _error;
            private readonly TaskCompletionSource<object> _result;

            public ThreadQueueTask(Func<Lua, object> work, object error)
            {
                _work = work;
                _error = error;
                // Continuations run off the Lua thread, so a waiting caller never holds it.
                _result = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            }

            public Task<object> Wait()
            {
                return _result.Task;
            }

            public void Run(LuaThreadQueue queue)
            {
                _result.TrySetResult(queue.Execute(_work, _error));
            }

            public void Cancel()
            {
                _result.TrySetResult(null);
            }
        }

        private readonly Platform _platform;
        private BlockingCollection<ThreadQueueTask> _queue;
        private Thread _thread;
        private Lua _lua;
        private volatile bool _valid;

        public LuaThreadQueue(Platform platform)
        {
            _platform = platform;
        }

        public bool IsValid()
        {
            return _valid;
        }

        /// <summary>
        /// Completes once every module of the platform and the SP factory are registered in the
        /// new state.
        /// </summary>
        public Task Start()
        {
            var started = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            var queue = _queue = new BlockingCollection<ThreadQueueTask>();

            _thread = new Thread(() => Run(started, queue)) { IsBackground = true, Name = "Lua" };
            // File dialogs opened by the modules need a single-threaded apartment.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();

            return started.Task;
        }

        /// <summary>
        /// Work still queued is dropped; completes when the thread has closed the state.
        /// </summary>
        public Task Stop()
        {
            var thread = _thread;
            _valid = false;
            if (thread == null)
                return Task.FromResult<object>(null);

            _queue.CompleteAdding();
            _thread = null;
            return Task.Run(() => thread.Join());
        }

        public IThreadQueueTask AddAction(Action action)
        {
            return Enqueue(lua => { action(); return null; });
        }

        public IThreadQueueTask AddFunction(LuaFunction func, object[] args)
        {
            return Enqueue(lua => First(func.Call(args)));
        }

        /// <summary>
        /// args is built and convert (when not null) maps the result on the Lua thread.
        /// </summary>
        public IThreadQueueTask AddFunctionConvert(LuaFunction func, Func<object, object> convert, Func<object[]> args)
        {
            return Enqueue(lua =>
            {
                var result = First(func.Call(args == null ? new object[0] : args()));
                return convert == null ? result : convert(result);
            });
        }

        public IThreadQueueTask AddFile(string fullPath)
        {
            return Enqueue(lua => First(lua.DoFile(fullPath)));
        }

        public object RunFile(string fullPath)
        {
            return Run(lua => First(lua.DoFile(fullPath)));
        }

        public object RunFunction(LuaFunction func, object[] args)
        {
            return Run(lua => First(func.Call(args)));
        }

        public object RunScript(string script)
        {
            return Run(lua => First(lua.DoString(script)));
        }

        private void Run(TaskCompletionSource<object> started, BlockingCollection<ThreadQueueTask> queue)
        {
            try
            {
                // Errors carry the script's stack traceback in their message.
                _lua = new Lua { UseTraceback = true };
                _lua.State.Encoding = Encoding.UTF8;

                foreach (var module in _platform.Modules)
                {
                    new ModuleWrapper(module).Register(_lua);
                }
                foreach (var module in _platform.Modules)
                {
                    module.Register(_lua);
                }
                _platform.Factory.Init(_lua);

                _valid = true;
                started.TrySetResult(null);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "On start Lua");
                started.TrySetException(ex);
            }

            foreach (var task in queue.GetConsumingEnumerable())
            {
                if (_valid)
                    task.Run(this);
                else
                    task.Cancel();
            }

            _lua?.Dispose();
            _lua = null;
        }

        private object Run(Func<Lua, object> work)
        {
            if (Thread.CurrentThread == _thread)
                return Execute(work, CoreModule.RESULT_ERROR);

            var result = Enqueue(work, CoreModule.RESULT_ERROR).Wait();
            // A UI thread (the console, a message click) keeps its dispatcher running while it
            // waits: the script's prints and UI calls are invoked on it.
            var dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if (dispatcher != null && !result.IsCompleted)
            {
                var frame = new DispatcherFrame();
                result.ContinueWith(t => dispatcher.BeginInvoke((Action)(() => frame.Continue = false)));
                Dispatcher.PushFrame(frame);
            }
            return result.Result;
        }

        private ThreadQueueTask Enqueue(Func<Lua, object> work, object error = null)
        {
            var task = new ThreadQueueTask(work, error);
            try
            {
                _queue.Add(task);
            }
            catch (InvalidOperationException)
            {
                // The queue was stopped after the caller checked IsValid.
                task.Cancel();
            }
            return task;
        }

        /// <summary>
        /// A failing script or function is logged with its stack traceback and gives error:
        /// RESULT_ERROR to a Run call, null to queued work.
        /// </summary>
        private object Execute(Func<Lua, object> work, object error)
        {
            try
            {
                return work(_lua);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                _platform.LogError(ex.Message);
                return error;
            }
        }

        private static object First(object[] results)
        {
            return results == null || results.Length == 0 ? null : results[0];
        }
    }
}
