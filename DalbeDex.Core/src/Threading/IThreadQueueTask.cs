using System.Threading.Tasks;

namespace DalbeDex.Threading
{
    /// <summary>
    /// Work queued on the Lua thread. Wait completes with the first value the work returned.
    /// </summary>
    public interface IThreadQueueTask
    {
        Task<object> Wait();
    }
}
