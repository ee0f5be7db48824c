using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Counters;

namespace DalbeDex.UI.Controls
{
    /// <summary>
    /// The speedometer of the SP UI with the canvas' colour pairs: each pair fills its part with a
    /// gradient from start to stop (outer: the full arc, inner: the value arc and text, path: the
    /// history of the last values). With LastValuesTime (ms) above zero the current value is
    /// sampled into the history at that period, so the history moves on while the value stays.
    /// </summary>
    public class SpeedoControl : SPSpeedoControl
    {
        private readonly DispatcherTimer _timer;
        private Color _outerColorStart = Colors.LightGray, _outerColorStop = Colors.LightGray;
        private Color _innerColorStart = Colors.SteelBlue, _innerColorStop = Colors.SteelBlue;
        private Color _pathColorStart = Colors.SteelBlue, _pathColorStop = Colors.SteelBlue;
        private int _lastValuesTime;

        public SpeedoControl()
        {
            _timer = new DispatcherTimer(DispatcherPriority.Background, Dispatcher);
            _timer.Tick += (s, e) => Value = Value;
            Unloaded += (s, e) => _timer.Stop();
        }

        private static Brush Gradient(Color start, Color stop)
        {
            return new LinearGradientBrush(start, stop, new Point(0, 0), new Point(1, 0));
        }

        public Color OuterColorStart { get => _outerColorStart; set { _outerColorStart = value; BackgroundColor = Gradient(_outerColorStart, _outerColorStop); } }

        public Color OuterColorStop { get => _outerColorStop; set { _outerColorStop = value; BackgroundColor = Gradient(_outerColorStart, _outerColorStop); } }

        public Color InnerColorStart { get => _innerColorStart; set { _innerColorStart = value; ValueColor = Gradient(_innerColorStart, _innerColorStop); } }

        public Color InnerColorStop { get => _innerColorStop; set { _innerColorStop = value; ValueColor = Gradient(_innerColorStart, _innerColorStop); } }

        public Color PathColorStart { get => _pathColorStart; set { _pathColorStart = value; PathColor = Gradient(_pathColorStart, _pathColorStop); } }

        public Color PathColorStop { get => _pathColorStop; set { _pathColorStop = value; PathColor = Gradient(_pathColorStart, _pathColorStop); } }

        public int LastValuesTime
        {
            get => _lastValuesTime;
            set
            {
                _lastValuesTime = value;
                _timer.Stop();

                if (value > 0)
                {
                    _timer.Interval = TimeSpan.FromMilliseconds(value);
                    _timer.Start();
                }
            }
        }
    }
}
