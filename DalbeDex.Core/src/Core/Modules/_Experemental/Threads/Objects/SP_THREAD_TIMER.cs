using DalbeDex.Core.Modules._Experemental.Blocks.Objects;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;

namespace DalbeDex.Core.Modules._Experemental.Threads.Objects
{
	/// <summary>
	/// Timer that raises OnTick every Period milliseconds while Period is above 0. A tick only
	/// queues the handlers on the script's thread.
	/// </summary>
	public class SP_THREAD_TIMER : SPObject
	{
		private readonly object _syncRoot;
		private readonly SP_ObjectProperty<int> _period;
		private readonly SP_ObjectEventProperty _onTick;
		private SPBlockAutoTimer _timer;

		public SP_THREAD_TIMER(SP_Factory factory) : base(factory)
		{
			_syncRoot = new object();
			_period = RegisterProperty(nameof(Period), 0);
			_period.ValueChanged += (sender, args) => OnPeriodChanged();
			_onTick = RegisterEventProperty(nameof(OnTick), SPThreadModule.ON_TICK);
		}

		/// <summary>
		/// A period of 0 or less stops the timer; a positive one starts it or changes its period.
		/// </summary>
		protected virtual void OnPeriodChanged()
		{
			lock (_syncRoot)
			{
				if (_period.Value > 0)
				{
					if (_timer == null)
						_timer = new SPBlockAutoTimer(_period.Value, () => _onTick.Raise(null));
					else
						_timer.Period = _period.Value;
				}
				else if (_timer != null)
				{
					_timer.Dispose();
					_timer = null;
				}
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			lock (_syncRoot)
			{
				if (_timer != null)
				{
					_timer.Dispose();
					_timer = null;
				}
			}
		}

		public SP_ObjectProperty<int> Period
		{
			get { return _period; }
		}

		public SP_ObjectEventProperty OnTick
		{
			get { return _onTick; }
		}
	}
}
