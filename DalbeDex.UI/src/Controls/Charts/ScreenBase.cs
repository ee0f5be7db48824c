/*
 * Base for chart layers that keep their picture in a DrawingGroup. Render reopens the group and
 * lets a subclass override draw into it with the current ChartScreen, and OnRender only replays
 * the group. Later Render calls replace the group's content rather than re-running OnRender.
 */
using System.Windows;
using System.Windows.Media;

namespace DalbeDex.UI.Controls.Charts
{
    public class ScreenBase : UIElement
    {
        ChartScreen _screen;
        readonly DrawingGroup _backingStore;

        public ScreenBase()
        {
            ClipToBounds = true;
            _backingStore = new DrawingGroup();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            dc.DrawDrawing(_backingStore);
        }

        public void Render()
        {
            // Off the UI thread, the same work runs synchronously through Dispatcher.Invoke,
            // because the group belongs to the UI thread.
            if (Dispatcher.CheckAccess())
            {
                // Open discards the previous content, so with no screen the layer ends up empty.
                var dc = _backingStore.Open();

                if (_screen != null)
                {
                    Render(dc, _screen);
                }

                dc.Close();
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    var dc = _backingStore.Open();

                    if (_screen != null)
                    {
                        Render(dc, _screen);
                    }

                    dc.Close();
                });

            }
        }

        protected virtual void Render(DrawingContext dc, ChartScreen screen)
        {

        }

        public ChartScreen Screen
        {
            get
            {
                return _screen;
            }
            set
            {
                // Assigning a screen redraws at once.
                _screen = value;
                Render();
            }
        }
    }
}
