/*
 * Wraps a WPF FrameworkElement in a tree node that is configured from Lua settings tables. The
 * constructor creates or adopts the element on the canvas dispatcher thread, then applies settings
 * through Update, which subclasses extend by overriding UpdateInternal. AddChild and Remove keep
 * the managed _children list in step with the WPF container: visual work runs through the
 * dispatcher, and bookkeeping runs on the calling thread. Removal is depth-first, so children go
 * before their parent, and the handle is dropped from the module last. GetValue and GetText run
 * their reads on the dispatcher and return the result synchronously.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using NLog;
using DalbeDex.Core.Luas;
using DalbeDex.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas
{
	public abstract class UIElement : LuaElement
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Holds only elements attached through AddChild; passing a parent to the constructor does
		/// not put this element in that parent's list.
		/// </summary>
		private readonly List<UIElement> _children;
		/// <summary>
		/// Set by the constructor and by AddChild; Remove dereferences it, so it must not be null
		/// when Remove is called.
		/// </summary>
		private UIElement _parent;

		public object Tag { get; set; }

		public UIElement(UIElement parent, UIModule module, FrameworkElement element, LuaTableWrapper settings)
		{
			_parent = parent;
			_children = new List<UIElement>();
			Module = module;
			// WPF objects belong to the thread that creates them, so the element is built on the
			// dispatcher; a supplied element is used as is.
			Element = Module.Canvas.Dispatcher.Invoke(() => element ?? CreateElement());
			// Runs after Element is assigned because UpdateInternal writes to it.
			Update(settings);
		}

		protected abstract FrameworkElement CreateElement();
		/// <summary>
		/// Each property changes only when its key is present, so a partial table leaves every
		/// other property as it was.
		/// </summary>
		protected virtual void UpdateInternal(UIElement parent, LuaTableWrapper settings)
		{
			var verticalAlign = settings.GetInt32("verticalAlign");
			if (verticalAlign.HasValue)
			{
				switch (verticalAlign)
				{
					case (int)UIAlign.Center:
						Element.VerticalAlignment = VerticalAlignment.Center;
						break;
					case (int)UIAlign.Bottom:
						Element.VerticalAlignment = VerticalAlignment.Bottom;
						break;
					case (int)UIAlign.Top:
						Element.VerticalAlignment = VerticalAlignment.Top;
						break;
					// An unknown value is logged and the current alignment is kept.
					default: Module.Platform.LogError($"Wromg UI element align value {verticalAlign}"); break;
				}
			}

			var horizontalAlign = settings.GetInt32("horizontalAlign");
			if (horizontalAlign.HasValue)
			{
				switch (horizontalAlign)
				{
					case (int)UIAlign.Center:
						Element.HorizontalAlignment = HorizontalAlignment.Center;
						break;
					case (int)UIAlign.Left:
						Element.HorizontalAlignment = HorizontalAlignment.Left;
						break;
					case (int)UIAlign.Right:
						Element.HorizontalAlignment = HorizontalAlignment.Right;
						break;
					default: Module.Platform.LogError($"Wromg UI element align value {horizontalAlign}"); break;
				}
			}

			var width = settings.GetDouble("width");
			if (width.HasValue)
			{
				Element.Width = width.Value;
			}

			var maxWidth = settings.GetDouble("maxWidth");
			if (maxWidth.HasValue)
			{
				Element.MaxWidth = maxWidth.Value;
			}

			var minWidth = settings.GetDouble("minWidth");
			if (minWidth.HasValue)
			{
				Element.MinWidth = minWidth.Value;
			}

			var height = settings.GetDouble("height");
			if (height.HasValue)
			{
				Element.Height = height.Value;
			}
			var maxHeight = settings.GetDouble("maxHeight");
			if (maxHeight.HasValue)
			{
				Element.MaxHeight = maxHeight.Value;
			}
			var minHeight = settings.GetDouble("minHeight");
			if (minHeight.HasValue)
			{
				Element.MinHeight = minHeight.Value;
			}

			var row = settings.GetInt32("row");
			if (row.HasValue)
			{
				Grid.SetRow(Element, row.Value);
			}
			var column = settings.GetInt32("column");
			if (column.HasValue)
			{
				Grid.SetColumn(Element, column.Value);
			}
			var rowSpan = settings.GetInt32("rowSpan");
			if (rowSpan.HasValue)
			{
				Grid.SetRowSpan(Element, rowSpan.Value);
			}
			var columnSpan = settings.GetInt32("columnSpan");
			if (columnSpan.HasValue)
			{
				Grid.SetColumnSpan(Element, columnSpan.Value);
			}

			// Merges the margin keys into the existing margin rather than replacing it.
			Element.Margin = UIElement.GetThickness("margin", Element.Margin, settings);

			var visibility = settings.GetDouble("visibility");
			if (visibility.HasValue)
			{
				// The number is cast to the WPF enum, where 0, 1 and 2 mean Visible, Hidden and
				// Collapsed; a fraction such as 1.7 truncates to 1.
				Element.Visibility = (Visibility)visibility.Value;
			}
			var disabled = settings.GetBool("disabled");
			if (disabled.HasValue)
			{
				// The Lua key is inverted: disabled=true sets IsEnabled to false.
				Element.IsEnabled = !disabled.Value;
			}

			var optacity = settings.GetDouble("opacity");
			if (optacity.HasValue)
			{
				Element.Opacity = optacity.Value;
			}
		}

		/// <summary>
		/// The uniform value is applied first and per-side keys override it. For example, margin=4
		/// and marginLeft=10 give (10,4,4,4). With no keys, current is returned unchanged.
		/// </summary>
		static public Thickness GetThickness(string prefix, Thickness current, LuaTableWrapper settings)
		{
			var all = settings.GetDouble(prefix);
			var left = settings.GetDouble(prefix + "Left");
			var right = settings.GetDouble(prefix + "Right");
			var top = settings.GetDouble(prefix + "Top");
			var bottom = settings.GetDouble(prefix + "Bottom");
			if (all != null)
			{
				current = new Thickness(all.Value);
			}
			if (left != null)
			{
				current.Left = left.Value;
			}
			if (right != null)
			{
				current.Right = right.Value;
			}
			if (top != null)
			{
				current.Top = top.Value;
			}
			if (bottom != null)
			{
				current.Bottom = bottom.Value;
			}
			return current;
		}

		protected virtual void AddChildInternal(UIElement element)
		{
			// If the WPF control is not an IChildContainer, the child is not attached visually,
			// yet AddChild still records it.
			var container = Element as IChildContainer;
			if (container != null)
			{
				container.AddChild(element.Element);
			}
		}

		protected virtual void RemoveInternal()
		{
			var container = _parent.Element as IChildContainer;
			if (container != null)
			{
				container.RemoveChild(Element);
			}
		}
		protected virtual object GetValueInternal() { return null; }
		protected virtual string GetTextInternal() { return null; }
		/// <summary>
		/// A null table is a no-op. The inner catch logs exceptions thrown by UpdateInternal on the
		/// dispatcher thread, the outer one logs failures of Invoke itself, and neither rethrows.
		/// </summary>
		public void Update(LuaTableWrapper settings)
		{
			if (settings == null)
			{
				return;
			}
			try
			{
				Module.Canvas.Dispatcher.Invoke(() =>
				{
					try
					{
						UpdateInternal(_parent, settings);
					}
					catch (Exception ex)
					{
						logger.Error(ex, "Method: Update, dispatcher invoke");
					}
				});
			}
			catch (Exception ex)
			{
				logger.Error(ex, "Method: Update");
			}
		}
		public void Remove()
		{
			// Each child leaves _children as it is removed, so the loop walks a copy.
			foreach (var child in _children.ToArray())
			{
				child.Remove();
			}
			// Runs after the children are gone, detaching this element from its parent's
			// container.
			Module.Canvas.Dispatcher.Invoke(() =>
			{
				RemoveInternal();
			});
			_children.Clear();
			_parent._children.Remove(this);
			_parent = null;
			// Drops the handle last, once no tree links point at this element.
			Module.Handles.Remove<UIElement>(Handle);
		}
		public void Clear()
		{
			// Each Remove call also removes the item from _children through its parent link, so
			// the loop walks a copy.
			foreach (var item in _children.ToArray())
			{
				item.Remove();
			}
			_children.Clear();
		}

		public void AddChild(UIElement element)
		{
			if (element == null)
			{
				return;
			}
			Module.Canvas.Dispatcher.Invoke(() =>
			{
				AddChildInternal(element);
			});
			// Does not take the element out of a previous parent's _children.
			element._parent = this;
			_children.Add(element);
		}
		public object GetValue()
		{
			object result = null;
			// Invoke blocks until the delegate finishes, so result is assigned before it is
			// returned.
			Module.Canvas.Dispatcher.Invoke(() =>
			{
				result = GetValueInternal();
			});
			return result;
		}

		public string GetText()
		{
			string result = null;
			Module.Canvas.Dispatcher.Invoke(() =>
			{
				result = GetTextInternal();
			});
			return result;
		}

		public UIModule Module { get; private set; }
		public FrameworkElement Element { get; private set; }
	}

	public abstract class UIElement<T> : UIElement where T : FrameworkElement
	{
		public UIElement(UIElement parent, UIModule module, T element, LuaTableWrapper settings) : base(parent, module, element, settings) { }
		protected override FrameworkElement CreateElement()
		{
			// Needs a public parameterless constructor on T; Activator throws otherwise.
			return Activator.CreateInstance<T>();
		}

		[NotNull]
		public new T Element => (T)base.Element;
	}
}
