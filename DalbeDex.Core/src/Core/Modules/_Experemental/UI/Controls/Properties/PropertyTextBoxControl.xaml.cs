/*
 * Lets the user edit one value through an inner text box, optionally mirrored by a slider and a
 * row of preset buttons, and recolors a short label when the value differs from a remembered
 * baseline. Setting Validator configures the slider from the validator's step and range, then
 * resets the value to the validator's default, which becomes the baseline. Every text box change
 * flows through Textbox_ValueChanged, which syncs the slider, may move the baseline when
 * AutoAccept is on, recolors the label and presets, then raises ValueChanged. Changed and the
 * preset coloring read textbox.Validator directly, so a validator is expected to be set first.
 */
using NLog;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Utils;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Buttons;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
using DalbeDex.Core.Utils;
using DalbeDex.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Properties
{
	public partial class PropertyTextBoxControl : UserControl
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Baseline that Changed compares against; it is set from the validator's default, by
		/// assigning Changed = false, or on every edit when AutoAccept is true.
		/// </summary>
		private object _defaultValue;

		private Brush _shortLabelColor;

		private Brush _shortLabelForegroundColor;

		private Brush _shortLabelChangedColor;

		private Brush _shortLabelChangedForegroundColor;

		private SPValuePreset[] _presets;

		private SP_PropertyList _presetsStyle;

		private SP_PropertyList _textBoxStyle;

		public event EventHandler ValueChanged;

		public PropertyTextBoxControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Applies an optional style list to a bordered control: each key is read on its own and
		/// applied only when present, so missing keys keep whatever the control already had. A null
		/// list leaves the control untouched.
		/// </summary>
		private void InitSPControl(ISPUIBorderControl control, SP_PropertyList settings)
		{
			if(settings == null)
			{
				return;
			}

			string borderCorners = SPPropertyListHelper.GetString(settings, "BorderCorners");
			if(borderCorners != null)
			{
				control.BorderCorners = SPUIHelper.GetCornerRadius(borderCorners);
			}

			string backgroundColor = SPPropertyListHelper.GetString(settings, "BackgroundColor");
			if(backgroundColor != null)
			{
				control.BackgroundColor = SPUIHelper.GetBrush(backgroundColor);
			}

			string backgroundColorHover = SPPropertyListHelper.GetString(settings, "BackgroundColorHover");
			if(backgroundColorHover != null)
			{
				control.BackgroundColorHover = SPUIHelper.GetBrush(backgroundColorHover);
			}

			string borderColor = SPPropertyListHelper.GetString(settings, "BorderColor");
			if(borderColor != null)
			{
				control.BorderColor = SPUIHelper.GetBrush(borderColor);
			}

			string borderWidth = SPPropertyListHelper.GetString(settings, "BorderWidth");
			if(borderWidth != null)
			{
				// GetThickness is given a space separator, so thickness values in the list are
				// written space-separated.
				control.BorderWidth = SPUIHelper.GetThickness(borderWidth, ' ');
			}

			string padding = SPPropertyListHelper.GetString(settings, "Padding");
			if(padding != null)
			{
				control.Padding = SPUIHelper.GetThickness(padding, ' ');
			}

			double? height = SPPropertyListHelper.GetDouble(settings, "Height");
			if(height != null)
			{
				control.Height = height.Value;
			}

			double? width = SPPropertyListHelper.GetDouble(settings, "Width");
			if(width != null)
			{
				control.Width = width.Value;
			}

			// Alignments are stored as integers and cast straight to the WPF enums; for
			// VerticalAlignment 0 is Top, 1 Center, 2 Bottom and 3 Stretch.
			int? verticalAlign = SPPropertyListHelper.GetInt32(settings, "VerticalAlign");
			if(verticalAlign != null)
			{
				control.VerticalAlignment = (VerticalAlignment)verticalAlign.Value;
			}

			int? verticalContentAlign = SPPropertyListHelper.GetInt32(settings, "VerticalContentAlign");
			if(verticalContentAlign != null)
			{
				control.VerticalContentAlignment = (VerticalAlignment)verticalContentAlign.Value;
			}

			int? horizontalAlign = SPPropertyListHelper.GetInt32(settings, "HorizontalAlign");
			if(horizontalAlign != null)
			{
				control.HorizontalAlignment = (HorizontalAlignment)horizontalAlign.Value;
			}

			int? horizontalContentAlign = SPPropertyListHelper.GetInt32(settings, "HorizontalContentAlign");
			if(horizontalContentAlign != null)
			{
				control.HorizontalContentAlignment = (HorizontalAlignment)horizontalContentAlign.Value;
			}

			// Text-related keys are applied only when the control also implements
			// ISPUITextControl; other controls ignore them.
			if(control is ISPUITextControl textControl)
			{
				string foregroundColor = SPPropertyListHelper.GetString(settings, "ForegroundColor");
				if(foregroundColor != null)
				{
					textControl.ForegroundColor = SPUIHelper.GetBrush(foregroundColor);
				}

				double? textSize = SPPropertyListHelper.GetDouble(settings, "TextSize");
				if(textSize != null)
				{
					textControl.TextSize = textSize.Value;
				}

				string selectionColor = SPPropertyListHelper.GetString(settings, "SelectionColor");
				if(selectionColor != null)
				{
					textControl.SelectionColor = SPUIHelper.GetBrush(selectionColor);
				}
			}
		}

		/// <summary>
		/// Chooses the changed or normal brush pair from Changed; a null foreground clears the
		/// local value so the label falls back to its style or inherited foreground rather than
		/// keeping the previous brush.
		/// </summary>
		private void UpdateShortLabelColors()
		{
			if(Changed == true)
			{
				shortLabelBorder.Background = _shortLabelChangedColor;
				if(_shortLabelChangedForegroundColor != null)
				{
					shortLabel.Foreground = _shortLabelChangedForegroundColor;
				}
				else
				{
					shortLabel.ClearValue(TextBlock.ForegroundProperty);
				}
			}
			else
			{
				shortLabelBorder.Background = _shortLabelColor;
				if(_shortLabelForegroundColor != null)
				{
					shortLabel.Foreground = _shortLabelForegroundColor;
				}
				else
				{
					shortLabel.ClearValue(TextBlock.ForegroundProperty);
				}
			}
		}

		/// <summary>
		/// The slider is shown only when the validator's Step is a boxed double; for example Step
		/// 0.5 gives snapping ticks every 0.5, while a null validator or a step of another type
		/// such as int collapses it.
		/// </summary>
		private void UpdateSlider()
		{
			object step = textbox.Validator?.Step;
			if(step is double stepDouble == true)
			{
				slider.Visibility = Visibility.Visible;
				slider.TickFrequency = stepDouble;
				slider.IsSnapToTickEnabled = true;

				bool? showSteps = textbox.Validator.ShowSteps;
				if(showSteps == true)
				{
					slider.TickPlacement = TickPlacement.BottomRight;
				}
				else
				{
					slider.TickPlacement = TickPlacement.None;
				}
			}
			else
			{
				slider.Visibility = Visibility.Collapsed;
			}

			// HasSlider reads the visibility set just above, so the range is taken only after the
			// step check has shown the slider.
			if(HasSlider == true)
			{
				slider.Minimum = textbox.Validator.ValueToDouble(textbox.Validator.MinValue);
				slider.Maximum = textbox.Validator.ValueToDouble(textbox.Validator.MaxValue);
			}
		}

		/// <summary>
		/// Rebuilds all preset buttons from scratch, so it runs again whenever the presets or their
		/// style change.
		/// </summary>
		private void UpdatePresets()
		{
			presets.Children.Clear();
			if(_presets != null && _presets.Length > 0)
			{
				ArrayHelper.ForEach(_presets, (preset) =>
				{
					SPButtonControl button = new SPButtonControl()
					{
						Text = preset.Label,
						Tag = preset.Value,
						Margin = new Thickness(5),
						Height = 30,
						CornerRadius = new CornerRadius(10),
						Padding = new Thickness(10, 0, 10, 0),
						BackgroundColor = Brushes.Gray,
						ForegroundColor = Brushes.Yellow,
						BorderBrush = Brushes.Yellow,
						BorderThickness = new Thickness(0),
						VerticalContentAlignment = VerticalAlignment.Center,
						HorizontalContentAlignment = HorizontalAlignment.Center
					};

					// The style is applied after the fixed defaults above, so only keys present in
					// the list override them.
					InitSPControl(button, _presetsStyle);

					// Setting Value goes through the text box, so its change event fires and the
					// normal update path runs.
					button.PreviewMouseDown += (s, e) =>
					{
						Value = preset.Value;
					};

					presets.Children.Add(button);
				});

				UpdatePresetsColors();
			}
		}

		/// <summary>
		/// Highlights each preset whose value the validator's Compare finds equal to the current
		/// value, using the style's BorderColor or yellow when none is given; the others get a
		/// transparent border.
		/// </summary>
		private void UpdatePresetsColors()
		{
			string borderColor = (_presetsStyle != null ? SPPropertyListHelper.GetString(_presetsStyle, "BorderColor") : null);
			Brush activeColor = (borderColor != null ? SPUIHelper.GetBrush(borderColor) : Brushes.Yellow);

			foreach(SPButtonControl presetBtn in presets.Children)
			{
				presetBtn.BorderColor = (textbox.Validator.Compare(presetBtn.Tag, textbox.Value) ? activeColor : Brushes.Transparent);
			}
		}

		private void UpdateTextBox()
		{
			InitSPControl(textbox, _textBoxStyle);
		}

		private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if(HasSlider == true)
			{
				// The text box change handler then sets slider.Value back from the converted text
				// box value.
				textbox.Value = slider.Value;
			}
		}

		private void Textbox_ValueChanged(object sender, EventArgs e)
		{
			if(HasSlider == true)
			{
				slider.Value = textbox.Validator.ValueToDouble(textbox.Value);
			}

			// With AutoAccept every edit becomes the new baseline, so Changed stays false and the
			// label keeps its normal colors.
			if(AutoAccept == true)
			{
				_defaultValue = textbox.Value;
			}

			// Colors are updated before listeners are notified, so handlers of ValueChanged see
			// the control already refreshed.
			UpdateShortLabelColors();
			UpdatePresetsColors();
			ValueChanged?.Invoke(this, e);
		}

		public bool HasSlider
		{
			get { return (slider.Visibility == Visibility.Visible); }
		}

		public object Value
		{
			get { return textbox.Value; }
			set
			{
				textbox.Value = value;
			}
		}

		public SP_ValueValidator Validator
		{
			get { return textbox.Validator; }
			set
			{
				// The slider is updated first because it depends only on the new validator's step
				// and range.
				textbox.Validator = value;

				UpdateSlider();
				// A non-null validator replaces the current value with its default and makes that
				// the baseline; a null validator leaves the value as is.
				if(textbox.Validator != null)
				{
					_defaultValue = textbox.Validator.DefaultValue;
					Value = _defaultValue;
				}
			}
		}

		public SPValuePreset[] Presets
		{
			get { return (_presets); }
			set
			{
				_presets = value;
				// Presets and their style both rebuild the buttons, so setting them in either
				// order gives the same result.
				UpdatePresets();
			}
		}

		public SP_PropertyList PresetsStyle
		{
			get { return (_presetsStyle); }
			set
			{
				_presetsStyle = value;
				UpdatePresets();
			}
		}

		public SP_PropertyList TextBoxStyle
		{
			get { return (_textBoxStyle); }
			set 
			{
				_textBoxStyle = value;
				// The text box style is applied immediately; keys missing from the list keep the
				// text box's current settings.
				UpdateTextBox();
			}
		}

		public string Label
		{
			get { return label.Text; }
			set { label.Text = value; }
		}

		public string ShortLabel
		{
			get { return shortLabel.Text; }
			set { shortLabel.Text = value; }
		}

		public Brush ShortLabelColor
		{
			get { return _shortLabelColor; }
			set
			{
				_shortLabelColor = value;
				UpdateShortLabelColors();
			}
		}

		public Brush ShortLabelForegroundColor
		{
			get { return _shortLabelForegroundColor; }
			set
			{
				_shortLabelForegroundColor = value;
				UpdateShortLabelColors();
			}
		}

		public Brush ShortLabelChangedColor
		{
			get { return _shortLabelChangedColor; }
			set
			{
				_shortLabelChangedColor = value;
				UpdateShortLabelColors();
			}
		}

		public Brush ShortLabelChangedForegroundColor
		{
			get { return _shortLabelChangedForegroundColor; }
			set
			{
				_shortLabelChangedForegroundColor = value;
				UpdateShortLabelColors();
			}
		}

		public string ShortLabelTooltip
		{
			get { return ttlblShortLabel.Text; }
			set
			{
				ttlblShortLabel.Text = value;
				// The tooltip is hidden when its text is empty, so no blank tooltip appears over
				// the short label.
				ttShortLabel.Visibility = value.IsNullOrEmpty() ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		public string UnitLabel
		{
			get { return unitLabel.Text; }
			set { unitLabel.Text = value; }
		}

		public bool Changed
		{
			// True when the validator's Compare finds the baseline and current value different.
			get
			{
				return (!textbox.Validator.Compare(_defaultValue, textbox.Value));
			}
			// Only false has an effect: it accepts the current value as the new baseline and
			// restores the normal label colors; assigning true is ignored.
			set
			{
				if(value == false)
				{
					_defaultValue = textbox.Value;
					UpdateShortLabelColors();
				}
			}
		}

		/// <summary>
		/// When true, each edit is accepted at once, so the control never reports a change.
		/// </summary>
		public bool AutoAccept { get; set; }
	}
}
