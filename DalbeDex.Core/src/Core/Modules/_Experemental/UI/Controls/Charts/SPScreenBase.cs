/*
 * Base element whose OnRender only replays the retained `_backingStore` drawing. Render reopens
 * that group and lets the subclass redraw its content, so updates appear without InvalidateVisual.
 * Calls from other threads are marshalled synchronously to the element's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Charts
{
    public class SPScreenBase : UIElement
    {
        private SPChartScreen _screen;

        private readonly DrawingGroup _backingStore;

        public SPChartScreen Screen
        {
            get => _screen;
            set
            {
                _screen = value;
                // Assigning a screen redraws at once; assigning null clears the drawing.
                Render();
            }
        }

        public SPScreenBase()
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
            if (Dispatcher.CheckAccess())
            {
                // Open discards the group's previous content, and Close commits what was drawn;
                // with no screen the group is left empty.
                var ctx = _backingStore.Open();

                if (_screen != null)
                {
                    Render(ctx, _screen);
                }

                ctx.Close();
            }
            else
            {
                // Invoke blocks the calling thread until the UI thread has redrawn.
                Dispatcher.Invoke(new Action(() => {

                    var ctx = _backingStore.Open();

                    if (_screen != null)
                    {
                        Render(ctx, _screen);
                    }

                    ctx.Close();

                }));



            }



        }

        /// <summary>
        /// Subclasses draw here; the context belongs to the backing group and is closed by Render.
        /// </summary>
        protected virtual void Render(DrawingContext dc, SPChartScreen screen)
        {

        }
    }
}
