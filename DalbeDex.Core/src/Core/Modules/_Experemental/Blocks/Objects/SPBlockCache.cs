/*
 * Keeps a byte state for every unit of a block's memory and syncs units with a backing store
 * through the subclass's PushInternal and PullInternal. Writes and fills mark units modified. Pull
 * fetches runs of units that match the invalidated state, and Push sends runs that match the
 * modified state. Each works through its runs one at a time on a background task and marks a run
 * validated once the subclass callback reports no exception. Completion codes and progress
 * percentages go to Lua functions. Optional timers repeat pulls or pushes at a set period.
 */
using System;
using System.Collections.Generic;
using NLog;
using NLua;
using System.Threading.Tasks;
using DalbeDex.Core.Modules._Experemental.Caches;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Caches.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.SP;
using DalbeDex.Core.Modules._Experemental;
using DalbeDex.Core.Modules._Experemental.Common;
using DalbeDex.Core.Platforms;

namespace DalbeDex.Core.Modules._Experemental.Blocks.Objects
{
    public abstract class SPBlockCache : SP_BLOCK_MEM, SP_Cache
    {
        // 0 - unlimited
        private const int MAX_SIZE = 0;

        /// <summary>
        /// Values stored in _cacheState and used as masks when selecting units for Pull and Push.
        /// </summary>
        private const byte VALIDATED = SPCacheModule.VALIDATED;
        private const byte INVALIDATED = SPCacheModule.INVALIDATED;
        private const byte MODIFIED = SPCacheModule.MODIFIED;

        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Raised with the caller's Lua callback and a result code when a Pull or Push finishes or
        /// fails.
        /// </summary>
        private readonly SP_ObjectEventProperty _onPush;
        private readonly SP_ObjectEventProperty _onPull;
        private readonly SP_ObjectProperty<int> _pageSize;
        private readonly SP_ObjectProperty<int> _autoPullPeriod;
        private readonly SP_ObjectProperty<int> _autoPushPeriod;

        /// <summary>
        /// Null whenever the matching period is zero or less; created when a positive period is
        /// first set.
        /// </summary>
        private SPBlockAutoTimer _autoPushTimer;
        private SPBlockAutoTimer _autoPullTimer;

        /// <summary>
        /// Indexed by unit, and resized through Update whenever Size or PageSize changes.
        /// </summary>
        private readonly SPBlockCacheState _cacheState;
        public SPBlockCache(SP_Factory factory) : base(factory)
        {
            // init state
            _cacheState = new SPBlockCacheState();

            // Both periods start at 0, so no timer runs until a positive value is assigned.
            _onPush = RegisterEventProperty("OnPush", SPCacheModule.ON_PUSH);
            _onPull = RegisterEventProperty("OnPull", SPCacheModule.ON_PULL);

            _pageSize = RegisterProperty<int>("PageSize", MAX_SIZE);
            _pageSize.ValueChanged += (object sender, SPValueEventArgs<int> args) => { OnPageSizeChanged(args); };
            _autoPullPeriod = RegisterProperty<int>("AutoPullPeriod", 0);
            _autoPullPeriod.ValueChanged += (object sender, SPValueEventArgs<int> args) => { OnAutoPullPeriodChanged(args); };
            _autoPushPeriod = RegisterProperty<int>("AutoPushPeriod", 0);
            _autoPushPeriod.ValueChanged += (object sender, SPValueEventArgs<int> args) => { OnAutoPushPeriodChanged(args); };
        }

        /// <summary>
        /// Validate, Invalidate and Modify overwrite every unit in the range and raise OnChanged
        /// once per call, not once per unit.
        /// </summary>
        public void Validate(int offset, int size)
        {
            var segment = GetSegment(offset, size);
            SetStateInternal(segment, VALIDATED);
            OnChanged();
        }
        public void Invalidate(int offset, int size)
        {
            var segment = GetSegment(offset, size);
            SetStateInternal(segment, INVALIDATED);
            OnChanged();
        }
        public void Modify(int offset, int size)
        {
            var segment = GetSegment(offset, size);
            SetStateInternal(segment, MODIFIED);
            OnChanged();
        }
        /// <summary>
        /// A unit matches when every bit set in its state is also set in the mask, so one mask can
        /// cover several states; a unit whose state is zero matches any mask, and a zero size
        /// returns true.
        /// </summary>
        public bool State(int offset, int size, byte state)
        {
            for (var i = offset; i < offset + size; i++)
            {
                byte unitState = _cacheState[i];
                if ((unitState & state) != unitState)
                {
                    return false;
                }
            }

            return true;
        }
        public byte State(int offset)
        {
            return _cacheState[offset];
        }


        /// <summary>
        /// Callback and progress are read before the task starts; args may be null, as the
        /// auto-pull timer passes, and then no Lua function is called. The method returns at once.
        /// </summary>
        public void Pull(SPCacheOperationArgs args)
        {
            LuaFunction callback = args?.Callback;
            LuaFunction progress = args?.Progress;

            Task.Run(() =>
            {
                int result = SPModule.OK;
                try
                {
                    // Scans the whole block and splits matching runs at MaxSize.
                    var segment = GetSegment(0, Size.Value);
                    var segments = GetSegments(segment, INVALIDATED, MaxSize);
                    var total = segments.Count;
                    int prev = -1;

                    // exec is declared first so the lambda can call itself; it is called again
                    // only from a completed PullInternal callback, so runs are fetched strictly
                    // one after another.
                    Action exec = null;
                    exec = () =>
                    {
                        // For example, with total 4 and one run already taken, current is 3 and
                        // the reported progress is 25%.
                        prev = RaiseProgress(total, segments.Count, prev, progress);
                        if (segments.Count == 0)
                        {
                            // result is still OK on this path, since errors in the chain are
                            // reported separately below.
                            _onPull.Raise(callback, result);
                            OnChanged();
                            return;
                        }

                        // The run is removed before PullInternal runs, so the next exec sees a
                        // shorter list.
                        var s = segments[0];
                        segments.RemoveAt(0);
                        PullInternal(s, (ex) =>
                        {
                            if (ex == null)
                            {
                                SetStateInternal(s, VALIDATED);
                                exec();
                            }
                            else
                            {
                                // A failed run ends the chain: the remaining runs keep their
                                // state, OnChanged is not raised, and the generic error code is
                                // reported.
                                _onPull.Raise(callback, SPErrModule.ERROR);
                            }
                        });
                    };
                    exec();
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    // Unwraps one level so a wrapped PlatformModuleException can supply its own
                    // error code; only the generic error also logs the full exception to the
                    // platform.
                    ex = ex.InnerException ?? ex;
                    result = (ex is PlatformModuleException pex) ? pex.ErrorCode : SPErrModule.ERROR;
                    
                    Factory.Platform.LogError(ex.Message ?? "");
                    if (result == SPErrModule.ERROR)
                        Factory.Platform.LogError(ex);
                    _onPull.Raise(callback, result);
                }
            });
        }
        /// <summary>
        /// Same flow as Pull, but over units that match the modified state; pushed runs become
        /// validated, so a later Push skips them.
        /// </summary>
        public void Push(SPCacheOperationArgs args)
        {
            LuaFunction callback = args?.Callback;
            LuaFunction progress = args?.Progress;

            Task.Run(() =>
            {
                int result = SPModule.OK;
                try
                {
                    var segment = GetSegment(0, Size.Value);
                    var segments = GetSegments(segment, MODIFIED, MaxSize);
                    int total = segments.Count;
                    int prev = -1;

                    Action exec = null;
                    exec = () =>
                    {
                        prev = RaiseProgress(total, segments.Count, prev, progress);
                        if (segments.Count == 0)
                        {
                            _onPush.Raise(callback, SPModule.OK);
                            OnChanged();
                            return;
                        }

                        var s = segments[0];
                        segments.RemoveAt(0);
                        PushInternal(s, (ex) =>
                        {
                            if (ex == null)
                            {
                                SetStateInternal(s, VALIDATED);
                                exec();
                            }
                            else
                            {
                                _onPush.Raise(callback, SPErrModule.ERROR);
                            }
                        });
                    };

                    exec();
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    ex = ex.InnerException ?? ex;
                    result = (ex is PlatformModuleException pex) ? pex.ErrorCode : SPErrModule.ERROR;

                    Factory.Platform.LogError(ex.Message ?? "");
                    if (result == SPErrModule.ERROR)
                        Factory.Platform.LogError(ex);
                    _onPush.Raise(callback, result);
                }
            });
        }

        public override void Dispose()
        {
            // Base resources are released first, then any running timers.
            base.Dispose();
            if (_autoPullTimer != null) _autoPullTimer.Dispose();
            if (_autoPushTimer != null) _autoPushTimer.Dispose();
        }

        protected override void WriteInternal(SPSegment segment, byte[] data)
        {
            // Marking after the base write makes the written units part of the next Push.
            base.WriteInternal(segment, data);
            SetStateInternal(segment, MODIFIED);
        }
        protected override void FillInternal(SPSegment segment, byte value)
        {
            base.FillInternal(segment, value);
            SetStateInternal(segment, MODIFIED);
        }

        /// <summary>
        /// A positive period creates the timer or retunes the existing one; zero or less disposes
        /// it.
        /// </summary>
        protected virtual void OnAutoPullPeriodChanged(SPValueEventArgs<int> args)
        {
            if (_autoPullPeriod.Value > 0)
            {
                if (_autoPullTimer == null)
                {
                    _autoPullTimer = new SPBlockAutoTimer(_autoPullPeriod.Value, () =>
                    {
                        // The whole block is invalidated first, so each tick fetches every unit
                        // again, not only those already invalidated.
                        Invalidate(0, Size.Value);
                        Pull(null);
                    });
                }
                else
                {
                    _autoPullTimer.Period = _autoPullPeriod.Value;
                }
            }
            else
            {
                if (_autoPullTimer != null)
                {
                    _autoPullTimer.Dispose();
                    _autoPullTimer = null;
                }
            }
        }
        protected virtual void OnAutoPushPeriodChanged(SPValueEventArgs<int> args)
        {
            if (_autoPushPeriod.Value > 0)
            {
                if (_autoPushTimer == null)
                {
                    // Each tick pushes only units already modified; nothing is invalidated.
                    _autoPushTimer = new SPBlockAutoTimer(_autoPushPeriod.Value, () =>
                    {
                        Push(null);
                    });
                }
                else
                {
                    _autoPushTimer.Period = _autoPushPeriod.Value;
                }
            }
            else
            {
                if (_autoPushTimer != null)
                {
                    _autoPushTimer.Dispose();
                    _autoPushTimer = null;
                }
            }
        }

        protected virtual void OnPageSizeChanged(SPValueEventArgs<int> args)
        {
            // Both handlers rebuild the state from the current Size and PageSize values.
            _cacheState.Update(Size.Value, _pageSize.Value);
        }
        protected override void OnSizeChanged(SPValueEventArgs<int> args)
        {
            base.OnSizeChanged(args);
            // update state
            _cacheState.Update(Size.Value, _pageSize.Value);
        }

        protected abstract void PushInternal(SPSegment segment, Action<Exception> callback);
        protected abstract void PullInternal(SPSegment segment, Action<Exception> callback);

        protected void SetStateInternal(SPSegment segment, byte state)
        {
            // The range runs from Offset through Last inclusive.
            for (var i = segment.Offset; i <= segment.Last; i++)
            {
                _cacheState[i] = state;
            }
        }
        /// <summary>
        /// Builds runs of consecutive matching units, using the same bit test as State, and closes
        /// a run on a non-matching unit, at maxSize units, or at the segment's last unit. Example
        /// with units m m x m m m, where m matches, and maxSize 2: runs (0,2), (3,2) and (5,1).
        /// </summary>
        protected List<SPSegment> GetSegments(SPSegment segment, byte state, int maxSize)
        {
            List<SPSegment> list = new List<SPSegment>();
            SPSegment run = null;
            for (var i = segment.Offset; i <= segment.Last; i++)
            {
                byte unitState = _cacheState[i];
                if ((unitState & state) == unitState)
                {
                    if (run == null)
                    {
                        run = new SPSegment() { Offset = i, Size = 0 };
                    }
                    run.Size++;

                    if ((maxSize > 0 && run.Size == maxSize) || i == segment.Last)
                    {
                        list.Add(run);
                        run = null;
                        // The run is closed here, so the next matching unit starts a new run even
                        // when it sits right after this one.
                        continue;
                    }
                }
                else if (run != null)
                {
                    list.Add(run);
                    run = null;
                }
            }
            return list;
        }

        /// <summary>
        /// prev starts at -1 in the callers, so the first report is always sent; later ones are
        /// sent only when the rounded percentage changes. A total of zero reports 100 at once.
        /// </summary>
        private int RaiseProgress(int total, int current, int prev, LuaFunction progress)
        {
            if (progress == null)
                return 0;
            // For example, total 3 and current 1 gives 100 - round(33.3) = 67.
            var percent = total == 0 ? 100 : (int)(100 - Math.Round((double)current / total * 100, 0));
            if (prev != percent)
                Factory.Platform.AddFunction(progress, percent);
            return percent;
        }

        public SP_ObjectEventProperty OnPush
        {
            get { return _onPush; }
        }
        public SP_ObjectEventProperty OnPull
        {
            get { return _onPull; }
        }
        public SP_ObjectProperty<int> PageSize
        {
            get { return _pageSize; }
        }
        public SP_ObjectProperty<int> AutoPullPeriod
        {
            get { return _autoPullPeriod; }
        }
        public SP_ObjectProperty<int> AutoPushPeriod
        {
            get { return _autoPushPeriod; }
        }

        /// <summary>
        /// Caps the length of each run sent to PushInternal or PullInternal; subclasses may
        /// override it. The base value of zero leaves runs unsplit, and it is separate from the
        /// PageSize property.
        /// </summary>
        protected virtual int MaxSize
        {
            get { return MAX_SIZE; }
        }

    }
}
