/*
 * Wraps an ISPUIControl as a scriptable object whose layout and appearance are SP_ObjectProperty
 * values. The constructor takes the given control or builds one, registers each property, and
 * subscribes a handler that copies each new value onto the control, converting ints to WPF enums
 * and strings to thicknesses or brushes through SPUIHelper. Parent moves the control between
 * container controls, the control's SizeChanged feeds the OnResize event property, and extra
 * capabilities of the control add mediators. The default style is applied once more at the very
 * end, after every property exists.
 */
using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
using DalbeDex.Core.Modules._Experemental.UI.Objects.Mediators;
using DalbeDex.Core.Modules._Experemental.UI.Props;
using System.Windows;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
	/*
	 * Базовый класс для всех объектов UI
	 */
	public abstract class SPUIObject : SPUIObjectBase
	{

		/// <summary>
		/// Assigned in the constructor before any property is registered, because the Visibility
		/// initial value and every ValueChanged handler read it.
		/// </summary>
		private ISPUIControl _control;

		private readonly SP_ObjectProperty<SPUIObjectContainer> _parent;

		private readonly SP_ObjectProperty<int> _verticalAlign;
		private readonly SP_ObjectProperty<int> _horizontalAlign;
		private readonly SP_ObjectProperty<int> _verticalContentAlign;
		private readonly SP_ObjectProperty<int> _horizontalContentAlign;

		private readonly SP_ObjectProperty<double> _width;
		private readonly SP_ObjectProperty<double> _maxWidth;
		private readonly SP_ObjectProperty<double> _minWidth;
		private readonly SP_ObjectProperty<double> _height;
		private readonly SP_ObjectProperty<double> _maxHeight;
		private readonly SP_ObjectProperty<double> _minHeight;

		private readonly SP_ObjectProperty<int> _row;
		private readonly SP_ObjectProperty<int> _column;
		private readonly SP_ObjectProperty<int> _rowSpan;
		private readonly SP_ObjectProperty<int> _columnSpan;

		private readonly SP_ObjectProperty<string> _margin;
		private readonly SP_ObjectProperty<string> _padding;
		private readonly SP_ObjectProperty<string> _backgroundColor;
		private readonly SP_ObjectProperty<string> _backgroundColorHover;

		private readonly SP_ObjectProperty<int> _visibility;
		private readonly SP_ObjectProperty<bool> _disabled;

		private readonly SP_ObjectProperty<double> _opacity;

		private readonly SP_ObjectEventProperty _onResize;

		public SPUIObject(SP_Factory factory, SP_UI_STYLE defaultStyle, ISPUIControl control) : base(factory, defaultStyle)
		{
			// With no control passed in, the subclass builds one through CreateControl inside
			// SPUIHelper.Invoke; a supplied control is used as it is.
			if (control == null)
			{
				SPUIHelper.Invoke(() => _control = CreateControl());
			}
			else
			{
				_control = control;
			}

			_parent = RegisterProperty<SPUIObjectContainer>("Parent");
			// Old before new: moving from container A to B first removes this object from A's
			// child list and A's control, then adds it to B's. Setting null only detaches, and a
			// first assignment only attaches.
			_parent.ValueChanged += (ss, args) =>
			{
				if (args.OldValue != null)
				{
					args.OldValue.RemoveChild(this);

					args.OldValue.Control.Remove(_control);
				}
				if (args.NewValue != null)
				{
					args.NewValue.AddChild(this);

					args.NewValue.Control.Add(_control);
				}
			};

			// Ints are cast straight to WPF enums: vertical 0 Top, 1 Center, 2 Bottom, 3 Stretch;
			// horizontal 0 Left, 1 Center, 2 Right, 3 Stretch. An enum cast does not range-check,
			// so any other int passes through as is.
			_verticalAlign = RegisterProperty<int>("VerticalAlign");
			_verticalAlign.ValueChanged += (s, a) => { _control.VerticalAlignment = (VerticalAlignment)a.NewValue; };
			_horizontalAlign = RegisterProperty<int>("HorizontalAlign");
			_horizontalAlign.ValueChanged += (s, a) => { _control.HorizontalAlignment = (HorizontalAlignment)a.NewValue; };

			_verticalContentAlign = RegisterProperty<int>("VerticalContentAlign");
			_verticalContentAlign.ValueChanged += (s, a) => { _control.VerticalContentAlignment = (VerticalAlignment)a.NewValue; };
			_horizontalContentAlign = RegisterProperty<int>("HorizontalContentAlign");
			_horizontalContentAlign.ValueChanged += (s, a) => { _control.HorizontalContentAlignment = (HorizontalAlignment)a.NewValue; };

			// Each size handler hands the new double directly to the matching control member;
			// nothing here clamps Width against MinWidth or MaxWidth.
			_width = RegisterProperty<double>("Width");
			_width.ValueChanged += (s, a) => { _control.Width = a.NewValue; };
			_minWidth = RegisterProperty<double>("MinWidth");
			_minWidth.ValueChanged += (s, a) => { _control.MinWidth = a.NewValue; };
			_maxWidth = RegisterProperty<double>("MaxWidth");
			_maxWidth.ValueChanged += (s, a) => { _control.MaxWidth = a.NewValue; };

			_height = RegisterProperty<double>("Height");
			_height.ValueChanged += (s, a) => { _control.Height = a.NewValue; };
			_minHeight = RegisterProperty<double>("MinHeight");
			_minHeight.ValueChanged += (s, a) => { _control.MinHeight = a.NewValue; };
			_maxHeight = RegisterProperty<double>("MaxHeight");
			_maxHeight.ValueChanged += (s, a) => { _control.MaxHeight = a.NewValue; };

			_row = RegisterProperty<int>("Row");
			_row.ValueChanged += (s, a) => { _control.Row = a.NewValue; };
			_rowSpan = RegisterProperty<int>("RowSpan");
			_rowSpan.ValueChanged += (s, a) => { _control.RowSpan = a.NewValue; };
			_column = RegisterProperty<int>("Column");
			_column.ValueChanged += (s, a) => { _control.Column = a.NewValue; };
			_columnSpan = RegisterProperty<int>("ColumnSpan");
			_columnSpan.ValueChanged += (s, a) => { _control.ColumnSpan = a.NewValue; };

			// Scripts set these as text. Margin and Padding are parsed by SPUIHelper.GetThickness
			// on each change, and both background colours go through SPUIHelper.GetBrush.
			_margin = RegisterProperty<string>("Margin");
			_margin.ValueChanged += (s, a) => { _control.Margin = SPUIHelper.GetThickness(a.NewValue); };
			_padding = RegisterProperty<string>("Padding");
			_padding.ValueChanged += (s, a) => { _control.Padding = SPUIHelper.GetThickness(a.NewValue); };
			_backgroundColor = RegisterProperty<string>("BackgroundColor");
			_backgroundColor.ValueChanged += (s, a) => { _control.BackgroundColor = SPUIHelper.GetBrush(a.NewValue); };
			_backgroundColorHover = RegisterProperty<string>("BackgroundColorHover");
			_backgroundColorHover.ValueChanged += (s, a) => { _control.BackgroundColorHover = SPUIHelper.GetBrush(a.NewValue); };

			// Unlike the rest, Visibility starts from the control's current state: the enum is
			// narrowed to byte and widened to int, so a Collapsed control starts at 2. The handler
			// reverses this as int to byte to Visibility, so 1 gives Hidden, and in the default
			// unchecked context 258 wraps to 2.
			_visibility = RegisterProperty<int>("Visibility", (byte)Control.Visibility);
			_visibility.ValueChanged += (s, a) => { _control.Visibility = (System.Windows.Visibility)(byte)a.NewValue; };
			_disabled = RegisterProperty<bool>("Disabled");
			_disabled.ValueChanged += (s, a) => { _control.Disabled = a.NewValue; };

			_opacity = RegisterProperty<double>("Opacity");
			_opacity.ValueChanged += (s, a) => { _control.Opacity = a.NewValue; };

			// OnResize has no property handler; the control's SizeChanged raises it with a null
			// first argument followed by the new width and height.
			_onResize = RegisterEventProperty("OnResize", SPUIModule.ON_RESIZE);
			_control.SizeChanged += (s, a) =>
			{
				_onResize.Raise(
					null,
					a.NewSize.Width,
					a.NewSize.Height
				);
			};

			//-- подключаемые объекты
			if (_control is ISPUIClickableControl)
			{
				// Each capability interface the control implements adds its own mediator, so a
				// control that is both clickable and text-bearing gets two, and a control
				// implementing none gets none.
				RegisterMediator(new SPUIClickableMediator(this));
			}
			if (_control is ISPUITextControl)
			{
				RegisterMediator(new SPUITextMediator(this));
			}
			if (_control is ISPUIBorderControl)
			{
				RegisterMediator(new SPUIBorderMediator(this));
			}
			// The base constructor already called SetStyle before any property above was
			// registered, so this second pass binds them to the default style; it must stay after
			// the last registration.
			SetStyle(DefaultStyle);
		}

		/// <summary>
		/// Runs from this constructor, before the subclass constructor body, so overrides can't
		/// rely on fields set there; a null result makes the SizeChanged subscription throw.
		/// </summary>
		protected abstract ISPUIControl CreateControl();

		/// <summary>
		/// Every property registered here becomes an SPUIObjectProperty, whose ValueChanged is
		/// raised through SPUIHelper.Invoke, so the handlers writing to the control run inside that
		/// helper.
		/// </summary>
		protected override SP_ObjectProperty<T> CreateProperty<T>(string name, T value)
		{
			return new SPUIObjectProperty<T>(this, name, value);
		}

		public ISPUIControl Control { get { return _control; } }

		public SP_ObjectProperty<SPUIObjectContainer> Parent { get { return _parent; } }

		public SP_ObjectProperty<int> VerticalAlign { get { return _verticalAlign; } }
		public SP_ObjectProperty<int> HorizontalAlign { get { return _horizontalAlign; } }
		public SP_ObjectProperty<int> VerticalContentAlign { get { return _verticalContentAlign; } }
		public SP_ObjectProperty<int> HorizontalContentAlign { get { return _horizontalContentAlign; } }

		public SP_ObjectProperty<double> Width { get { return _width; } }
		public SP_ObjectProperty<double> MaxWidth { get { return _maxWidth; } }
		public SP_ObjectProperty<double> MinWidth { get { return _minWidth; } }
		public SP_ObjectProperty<double> Height { get { return _height; } }
		public SP_ObjectProperty<double> MaxHeight { get { return _maxHeight; } }
		public SP_ObjectProperty<double> MinHeight { get { return _minHeight; } }

		public SP_ObjectProperty<int> Row { get { return _row; } }
		public SP_ObjectProperty<int> Column { get { return _column; } }
		public SP_ObjectProperty<int> RowSpan { get { return _rowSpan; } }
		public SP_ObjectProperty<int> ColumnSpan { get { return _columnSpan; } }

		public SP_ObjectProperty<string> Margin { get { return _margin; } }
		public SP_ObjectProperty<string> Padding { get { return _padding; } }
		public SP_ObjectProperty<string> BackgroundColor { get { return _backgroundColor; } }
		public SP_ObjectProperty<string> BackgroundColorHover { get { return _backgroundColorHover; } }

		public SP_ObjectProperty<int> Visibility { get { return _visibility; } }
		public SP_ObjectProperty<bool> Disabled { get { return _disabled; } }

		public SP_ObjectProperty<double> Opacity { get { return _opacity; } }

		public SP_ObjectEventProperty OnResize { get { return _onResize; } }
	}
}
