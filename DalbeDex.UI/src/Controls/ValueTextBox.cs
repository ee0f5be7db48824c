/*
 * A bordered text box that holds a typed value. Init picks a validator from the type key of a Lua
 * table, and the text is parsed and validated only when focus is lost, Return is pressed or
 * TextValue is set. An accepted, changed value is re-formatted into the text and raises both
 * change events. Rejected input is ignored and the typed text stays as it is.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls.Validators;
using DalbeDex.Utils;

namespace DalbeDex.UI.Controls
{
	public class ValueTextBox : Border
	{
		private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
		private TextBox _textBox;
		private IValueValidator _validator;
		private object _value;

		public ValueTextBox()
		{
			_textBox = new TextBox()
			{
				BorderThickness = new Thickness(0),
				VerticalAlignment = VerticalAlignment.Stretch,
				HorizontalAlignment = HorizontalAlignment.Stretch
			};
			_textBox.LostFocus += TextBox_OnLostFocus;
			_textBox.KeyUp += TextBox_OnKeyUp;

			this.BorderThickness = new Thickness(1);
			this.BorderBrush = new SolidColorBrush(Color.FromRgb(204, 204, 204));
			this.Child = _textBox;
		}

		/// <summary>
		/// Only the first call has an effect. Init must run before any text commit or Value
		/// assignment, because those call into the validator.
		/// </summary>
		public void Init(LuaTableWrapper validator)
		{
			if (_validator != null)
				return;

			if (validator != null)
			{
				// A missing or unknown type falls back to plain string values.
				switch (validator.GetString("type"))
				{
					case "float": _validator = new ValueValidator<double>(); break;
					case "int32": _validator = new ValueValidator<int>(); break;
					case "int16": _validator = new ValueValidator<short>(); break;
					case "int8": _validator = new ValueValidator<byte>(); break;
					case "uint32": _validator = new ValueValidator<uint>(); break;
					case "uint16": _validator = new ValueValidator<ushort>(); break;
					default: _validator = new ValueValidator<string>(); break;
				}

				_validator.MinValue = validator["min"];
				_validator.MaxValue = validator["max"];
				_validator.Format = validator.GetString("format");
			}

			if (_validator == null)
				_validator = new ValueValidator<string>();

			_value = _validator.DefaultValue;
		}

		protected virtual void OnTextChangedEx()
		{
			try
			{
				object value = _validator.StringToValue(_textBox.Text);
				_validator.Validate(value);

				// Values are compared by equality, and the formatted text is written back, so the
				// box shows the normalized form of what was typed.
				if (!object.Equals(_value, value))
				{
					_value = value;
					_textBox.Text = _validator.ValueToString(value);
					// Moves the caret to the end after the text is replaced.
					_textBox.SelectionStart = _textBox.Text.Length;
					OnValueChangedEx();
				}
			}
			catch (ValueValidatorException)
			{ }
			catch (Exception e)
			{ logger.Error(e, "Method: OnTextChangedEx"); }
		}

		protected virtual void OnValueChangedEx()
		{
			ValueChangedEx?.Invoke(this, EventArgs.Empty);
			TextChangedEx?.Invoke(this, EventArgs.Empty);
		}

		#region EVENT

		private void TextBox_OnLostFocus(object sender, RoutedEventArgs e)
		{
			base.OnLostFocus(e);
			OnTextChangedEx();
		}
		private void TextBox_OnKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// When the box accepts multi-line input, plain Return inserts a newline, so a
				// commit needs Ctrl+Return.
				if (!_textBox.AcceptsReturn || ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
					OnTextChangedEx();
			}

			base.OnKeyUp(e);
		}
		#endregion

		public object Value
		{
			get { return _value; }
			set
			{
				try
				{
					_validator.Validate(value);

					// Here != on object compares references, so two separately boxed equal numbers
					// count as a change and raise the events again.
					if (_value != value)
					{
						_value = value;
						_textBox.Text = _validator.ValueToString(value);
						_textBox.SelectionStart = _textBox.Text.Length;
						OnValueChangedEx();
					}
				}
				catch (ValueValidatorException)
				{ }
				catch (Exception e)
				{ logger.Error(e, "Property: Value"); }
			}
		}
		public TextBox TextBox { get { return _textBox; } }
		/// <summary>
		/// Setting the text commits it at once, the same as losing focus.
		/// </summary>
		public string TextValue { get { return _textBox.Text; } set { _textBox.Text = value; OnTextChangedEx(); } }

		public event EventHandler ValueChangedEx;
		public event EventHandler TextChangedEx;
	}
}
