/*
 * Bundles a colour, stroke thickness and optional dash style into a frozen WPF brush and pen that
 * are reused across draws. Setting Value or Thickness to a different value rebuilds both; the dash
 * style is fixed at construction.
 */
using System.Windows.Media;

namespace DalbeDex.UI.Controls.Charts {

    //绘图用的颜色类
    public class DrawingColor {
        Color _value;
        Brush _brush;
        Pen _pen;
        double _thickness;
        DashStyle _dashStyle;

        public DrawingColor(Color value, double thickness, DashStyle dashStyle = null) {
            _value = value;
            _thickness = thickness;
            _dashStyle = dashStyle;
            this.Update();
        }

        /// <summary>
        /// The brush is built and frozen first because the pen takes it through Brush; frozen
        /// objects cannot be modified, so every change creates new ones.
        /// </summary>
        void Update() {
            this._brush = new SolidColorBrush(_value);
            this._brush.Freeze();
            this._pen = new Pen(this.Brush, this.Thickness);
            if (this._dashStyle != null)
                this._pen.DashStyle = this._dashStyle;
            this._pen.Freeze();
        }

        public Color Value {
            get => _value;
            set {
                // Equal values skip the rebuild and keep the existing Pen and Brush instances.
                if (this._value != value) {
                    this._value = value;
                    this.Update();
                }
            }
        }

        public double Thickness {
            get => _thickness;
            set {
                if (this._thickness != value) {
                    this._thickness = value;
                    this.Update();
                }
            }
        }

        public Brush Brush => _brush;

        public Pen Pen => _pen;
    }
}
