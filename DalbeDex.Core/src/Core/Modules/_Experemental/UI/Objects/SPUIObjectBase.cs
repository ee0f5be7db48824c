/*
 * Keeps a Style property and a default style, and applies a style by binding each same-named
 * property to that style's entry. Setting Style reapplies it, falling back to the default on null;
 * the constructor applies the default once.
 */
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.UI.Props;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
	public abstract class SPUIObjectBase : SPObject
	{
		private readonly SP_UI_STYLE _defaultStyle;

		private readonly SP_ObjectProperty<SP_UI_STYLE> _style;

		public SPUIObjectBase(SP_Factory factory, SP_UI_STYLE defaultStyle) : base(factory)
		{
			_defaultStyle = defaultStyle;
			_style = RegisterProperty<SP_UI_STYLE>("Style");
			_style.ValueChanged += (sender, args) =>
			{
				OnStyleChanged(args);
			};
			SetStyle(_defaultStyle);
		}

		protected override SP_ObjectProperty<T> CreateProperty<T>(string name, T value)
		{
			return new SPUIObjectProperty<T>(this, name, value);
		}

		protected virtual void OnStyleChanged(SPValueEventArgs<SP_UI_STYLE> args)
		{
			SetStyle(args.NewValue ?? _defaultStyle);
		}

		protected void SetStyle(SP_UI_STYLE style)
		{
			if (style != null)
			{
				for (int i = 0; i < style.Count; i++)
				{
					// Hndl, Type, Name and Tag are skipped. Any other entry, such as Width, sets
					// this["Width"].Binding.Parent to that entry. Names with no property are
					// ignored, and properties the style doesn't name keep their earlier binding.
					switch (style[i].Name)
					{
						case "Hndl":
						case "Type":
						case "Name":
						case "Tag":
							continue;
						default:
							{
								var par = this[style[i].Name];
								if (par != null)
								{
									par.Binding.Parent = style[i];
								}
							};
							break;
					}
				}
			}
		}

		public SP_UI_STYLE DefaultStyle { get { return _defaultStyle; } }

		public SP_ObjectProperty<SP_UI_STYLE> Style { get { return _style; } }

	}
}
