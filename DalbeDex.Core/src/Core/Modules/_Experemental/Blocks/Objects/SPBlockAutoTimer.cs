using System;
using System.Threading;
using NLog;

namespace DalbeDex.Core.Modules._Experemental.Blocks.Objects
{
	/// <summary>
	/// Periodic timer for the automatic pull and push of a cache. A tick that comes while the
	/// previous one still runs is skipped, so ticks never overlap.
	/// </summary>
	public class SPBlockAutoTimer : IDisposable
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		private readonly object _syncRoot;
		private readonly object _tickRoot;
		private readonly Action _tick;
		private Timer _timer;
		private int _period;

		public SPBlockAutoTimer(int period, Action tick)
		{
			_syncRoot = new object();
			_tickRoot = new object();
			_tick = tick;
			_period = period;
			_timer = new Timer(OnTimer, null, period, period);
		}

		private void OnTimer(object state)
		{
			if (!Monitor.TryEnter(_tickRoot))
				return;
			try
			{
				_tick();
			}
			catch (Exception ex)
			{
				logger.Error(ex);
			}
			finally
			{
				Monitor.Exit(_tickRoot);
			}
		}

		public void Dispose()
		{
			lock (_syncRoot)
			{
				if (_timer != null)
				{
					_timer.Dispose();
					_timer = null;
				}
			}
		}

		/// <summary>
		/// Period in milliseconds; a new value restarts the count.
		/// </summary>
		public int Period
		{
			get { return _period; }
			set
			{
				lock (_syncRoot)
				{
					_period = value;
					_timer?.Change(value, value);
				}
			}
		}
	}
}
