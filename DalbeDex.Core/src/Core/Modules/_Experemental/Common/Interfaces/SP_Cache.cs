/*
 * A block that tracks state over byte ranges. Validate, Invalidate and Modify mark a range, State
 * tests a range against a mask of state bits, and Pull and Push move units between the cache and
 * its source.
 */
using DalbeDex.Core.Modules._Experemental.Caches.Args;

namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    public interface SP_Cache : SP_Block
    {
        void Validate(int offset, int size);
        void Invalidate(int offset, int size);
        void Modify(int offset, int size);
        bool State(int offset, int size, byte mask);
        void Pull(SPCacheOperationArgs args);
        void Push(SPCacheOperationArgs args);

        SP_ObjectEventProperty OnPush { get; }
        SP_ObjectEventProperty OnPull { get; }
        SP_ObjectProperty<int> PageSize { get; }
        SP_ObjectProperty<int> AutoPullPeriod { get; }
        SP_ObjectProperty<int> AutoPushPeriod { get; }
    }
}
