/*
 * Base class for splash steps. Execute starts OnExecute on a thread-pool thread and returns a task
 * that completes only when the subclass calls EndTask.
 */
using System.Threading.Tasks;
using System.Windows.Controls;

namespace DalbeDex.Core.UI.Splash
{
    public class SplashControl : UserControl
    {
        public SplashControl()
        {
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            _source = new TaskCompletionSource<bool>();
        }

        public Task Execute()
        {
            // The Task.Run task is discarded. If OnExecute throws synchronously, the returned task
            // never completes.
            Task.Run(() => OnExecute());
            return _source.Task;
        }

        protected virtual void OnExecute()
        {
        }

        protected void EndTask()
        {
            // SetResult throws when the task is already complete, so EndTask may run only once for
            // each instance.
            _source.SetResult(true);
        }

        private readonly TaskCompletionSource<bool> _source;
    }
}
