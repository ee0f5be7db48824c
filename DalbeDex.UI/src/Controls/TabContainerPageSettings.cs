/*
 * Holds button styling settings read from Lua tables and applies them to a ButtonEx. An instance
 * may have a parent, and each property getter returns the local value when set, otherwise the
 * parent's resolved value, ending in null at the top of the chain. Update merges a table into the
 * local fields, overwriting only keys that are present, so repeated calls layer settings. ToButton
 * copies each resolved non-null value onto the button. OnResourceChanged refreshes the caption
 * from platform resources when the text comes from a table path rather than a literal string.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DalbeDex.Core.Luas;
using DalbeDex.Platforms;
using DalbeDex.UI.FennelinCanvas;
using DalbeDex.Utils;

namespace DalbeDex.UI.Controls
{
	public class TabContainerPageSettings
	{
		/// <summary>
		/// Fallback for every property whose local field is null; a null parent ends the lookup.
		/// </summary>
		private TabContainerPageSettings _parent;

		private Thickness? _margin;
		private Thickness? _padding;
		private string _uri;
		private string _text;
		private LuaTableWrapper _textPath;

		private string _backgroundColor;
		private string _backgroundColorHover;
		private string _foregroundColor;
		private string _borderColor;
		private double? _borderThickness;
		private double? _cornerRadius;
		private double? _fontSize;

		private int? _verticalAlignment;
		private int? _horizontalAlignment;
		private double? _width;
		private double? _height;

		/// <summary>
		/// Merges the keys for prefix into current. The bare prefix sets all four sides, then each
		/// side key overrides one side. If none of the five keys is present, current is returned
		/// unchanged, possibly null. Example: current null, margin=4 and marginLeft=10 give Left 10
		/// with Top, Right and Bottom 4.
		/// </summary>
		private static Thickness? GetThickness(string prefix, Thickness? current, LuaTableWrapper settings)
		{
			var allB = settings.GetDouble(prefix);
			var leftB = settings.GetDouble(prefix + "Left");
			var rightB = settings.GetDouble(prefix + "Right");
			var topB = settings.GetDouble(prefix + "Top");
			var bottomB = settings.GetDouble(prefix + "Bottom");

			if (allB == null && leftB == null && rightB == null && topB == null && bottomB == null)
				return current;

			// When only side keys are given and nothing was set before, the unspecified sides
			// start at 0.
			var thick = current == null ? new Thickness(0) : current.Value;

			if (allB != null)
				thick = new Thickness(allB.Value);
			if (leftB != null)
				thick.Left = leftB.Value;
			if (rightB != null)
				thick.Right = rightB.Value;
			if (topB != null)
				thick.Top = topB.Value;
			if (bottomB != null)
				thick.Bottom = bottomB.Value;

			return thick;
		}

		/// <summary>
		/// The table is applied immediately; a null table leaves every local field null, so all
		/// values come from the parent.
		/// </summary>
		public TabContainerPageSettings(TabContainerPageSettings parent, LuaTableWrapper settings)
		{
			_parent = parent;

			Update(settings);
		}

		public void Update(LuaTableWrapper settings)
		{
			if (settings == null)
				return;

			// transparent parameters
			_margin = GetThickness("margin", _margin, settings);
			// The current local value is passed in, so a later Update with only paddingTop keeps
			// the other sides instead of resetting them.
			_padding = GetThickness("padding", _padding, settings);

			// local parameters
			var v = settings.GetString("text"); if (v != null) _text = v;
			// The text key is read both as a string and as a table: a string is literal text, a
			// table is a resource path resolved later through platform resources.
			var vv = settings.GetTable("text"); if (vv != null) _textPath = vv;
			v = settings.GetString("uri"); if (v != null) _uri = v;

			v = settings.GetString("backgroundColor"); if (v != null) _backgroundColor = v;
			v = settings.GetString("backgroundColorHover"); if (v != null) _backgroundColorHover = v;
			v = settings.GetString("foregroundColor"); if (v != null) _foregroundColor = v;
			v = settings.GetString("borderColor"); if (v != null) _borderColor = v;

			// A missing key leaves the earlier value in place, so Update can never clear a field
			// back to null; only the property setters can do that.
			var bt = settings.GetInt32("borderThickness"); if (bt != null) _borderThickness = bt;
			var cr = settings.GetDouble("cornerRadius"); if (cr != null) _cornerRadius = cr;
			var fs = settings.GetDouble("fontSize"); if (fs != null) _fontSize = fs;
			// Alignments are kept as raw integers and mapped to WPF values only in ToButton,
			// against the UIModule constants.
			var va = settings.GetInt32("verticalAlign"); if (va != null) _verticalAlignment = va;
			var ha = settings.GetInt32("horizontalAlign"); if (ha != null) _horizontalAlignment = ha;
			var w = settings.GetDouble("width"); if (w != null) _width = w;
			var h = settings.GetDouble("height"); if (h != null) _height = h;
		}

		/// <summary>
		/// Acts only when no literal Text resolves through the chain; re-reading the resource path
		/// lets the caption follow a change of platform resources.
		/// </summary>
		public void OnResourceChanged(ButtonEx button, PlatformModule module)
		{
			var vv = TextPath;
			if (Text == null && vv != null)
				button.Text = module.Platform.Resources.GetString(vv);
		}

		public void ToButton(ButtonEx button, PlatformModule module)
		{
			var m = Margin;
			if (m != null)
				button.Margin = m.Value;


			// Literal text wins over TextPath; when both are null, the button text is left as it
			// was.
			var v = Text; var vv = TextPath;
			if (v != null)
				button.Text = v;
			else if (vv != null)
				button.Text = module.Platform.Resources.GetString(vv);
			
			v = Uri;
			// The stored URI is resolved against the platform context folder before it reaches the
			// button.
			if (v != null)
				button.Uri = module.Platform.Context.Folder.GetPath(v);

			v = BackgroundColor;
			if (v != null)
			{
				// ColorConverter accepts named colours and hex forms such as "#FF0000"; a string
				// it cannot parse throws here, and the properties after this one are then not
				// applied.
				var color = (Color)ColorConverter.ConvertFromString(v);
				button.Background = new SolidColorBrush(color);
			}
						
			v = BackgroundColorHover;
			if (v != null)
			{
				var color = (Color)ColorConverter.ConvertFromString(v);
				button.BackgroundHover = new SolidColorBrush(color);
			}

			v = ForegroundColor;
			if (v != null)
			{
				var color = (Color)ColorConverter.ConvertFromString(v);
				button.Foreground = new SolidColorBrush(color);
			}
			
			var dbl = CornerRadius;
			if (dbl != null)
			{
				button.CornerRadius = new CornerRadius(dbl.Value);
			}

			v = BorderColor;
			if (v != null)
			{
				var color = (Color)ColorConverter.ConvertFromString(v);
				button.BorderBrush = new SolidColorBrush(color);
			}

			dbl = BorderThickness;
			if (dbl != null)
			{
				button.BorderThickness = new Thickness(dbl.Value);
			}

			dbl = FontSize;
			if (dbl != null)
			{
				button.FontSize = dbl.Value;
			}

			var p = Padding;
			if (p != null)
				button.Padding = p.Value;

			var n1 = VerticalAlignment;
			if (n1 != null)
			{
				// An integer that matches none of these constants leaves the button's alignment
				// unchanged.
				switch (n1)
				{
					case UIModule.ALIGN_CENTER:
						button.VerticalAlignment = System.Windows.VerticalAlignment.Center;
						break;
					case UIModule.ALIGN_TOP:
						button.VerticalAlignment = System.Windows.VerticalAlignment.Top;
						break;
					case UIModule.ALIGN_BOTTOM:
						button.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
						break;
				}
			}
			
			var n2 = HorizontalAlignment;
			if (n2 != null)
			{
				switch (n2)
				{
					case UIModule.ALIGN_CENTER:
						button.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
						break;
					case UIModule.ALIGN_RIGHT:
						button.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
						break;
					case UIModule.ALIGN_LEFT:
						button.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
						break;
				}
			}

			dbl = Width;
			if (dbl != null)
			{
				button.Width = dbl.Value;
			}

			dbl = Height;
			if (dbl != null)
			{
				button.Height = dbl.Value;
			}
		}

		/// <summary>
		/// Each getter checks the local value first, then the parent's resolved value, recursively.
		/// Each setter writes only the local field, so setting null restores inheritance.
		/// </summary>
		public Thickness? Margin { get { if (_margin != null) return _margin; if (_parent != null) return _parent.Margin; return null; } set { _margin = value; } }
		public Thickness? Padding { get { if (_padding != null) return _padding; if (_parent != null) return _parent.Padding; return null; } set { _padding = value; } }
		public string Uri { get { if (_uri != null) return _uri; if (_parent != null) return _parent.Uri; return null; } set { _uri = value; } }
		public string Text { get { if (_text != null) return _text; if (_parent != null) return _parent.Text; return null; } set { _text = value; } }
		public LuaTableWrapper TextPath { get { if (_textPath != null) return _textPath; if (_parent != null) return _parent.TextPath; return null; } set { _textPath = value; } }

		public string BackgroundColor { get { if (_backgroundColor != null) return _backgroundColor; if (_parent != null) return _parent.BackgroundColor; return null; } set { _backgroundColor = value; } }
		public string BackgroundColorHover { get { if (_backgroundColorHover != null) return _backgroundColorHover; if (_parent != null) return _parent.BackgroundColorHover; return null; } set { _backgroundColorHover = value; } }
		public string ForegroundColor { get { if (_foregroundColor != null) return _foregroundColor; if (_parent != null) return _parent.ForegroundColor; return null; } set { _foregroundColor = value; } }
		public string BorderColor { get { if (_borderColor != null) return _borderColor; if (_parent != null) return _parent.BorderColor; return null; } set { _borderColor = value; } }
		public double? BorderThickness { get { if (_borderThickness != null) return _borderThickness; if (_parent != null) return _parent.BorderThickness; return null; } set { _borderThickness = value; } }
		public double? CornerRadius { get { if (_cornerRadius != null) return _cornerRadius; if (_parent != null) return _parent.CornerRadius; return null; } set { _cornerRadius = value; } }
		public double? FontSize { get { if (_fontSize != null) return _fontSize; if (_parent != null) return _parent.FontSize; return null; } set { _fontSize = value; } }

		/// <summary>
		/// These four are private, so outside code can set them only through Update.
		/// </summary>
		int? VerticalAlignment { get { if (_verticalAlignment != null) return _verticalAlignment; if (_parent != null) return _parent.VerticalAlignment; return null; } set { _verticalAlignment = value; } }
		int? HorizontalAlignment { get { if (_horizontalAlignment != null) return _horizontalAlignment; if (_parent != null) return _parent.HorizontalAlignment; return null; } set { _horizontalAlignment = value; } }
		double? Width { get { if (_width != null) return _width; if (_parent != null) return _parent.Width; return null; } set { _width = value; } }
		double? Height { get { if (_height != null) return _height; if (_parent != null) return _parent.Height; return null; } set { _height = value; } }
	}
}
