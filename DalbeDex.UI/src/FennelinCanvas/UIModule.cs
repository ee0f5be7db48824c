/*
 * Connects script calls to a canvas of UI elements, using integer handles that the inherited
 * Handles registry maps to element objects. Each create function resolves a parent handle, builds
 * an element, registers it and attaches it to that parent, then returns the new handle. Update,
 * remove, value and text functions resolve a handle and forward the call to the element. Most
 * element work runs inside UITools.Invoke. The constructor registers the canvas's two root grids
 * so scripts have parents to build on before creating anything. Message and caption calls go to
 * the canvas message area and to OnCaption subscribers.
 */
using System;
using System.Data;
using System.Windows;
using NLua;
using DalbeDex.App;
using DalbeDex.Core.Events;
using DalbeDex.Core.Luas;
using DalbeDex.Luas;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using DalbeDex.UI.FennelinCanvas.Elements;

namespace DalbeDex.UI.FennelinCanvas
{
	/// <summary>
	/// The exposed functions take and return handles, not element objects, so a script only ever
	/// holds numbers that came from the create calls or from the two root-grid properties.
	/// </summary>
	[PlatformModule(18)]
	public class UIModule : PlatformModule
	{
		/// <summary>
		/// The alignment values are distinct powers of two (1, 2, 4, 8, 16), so each has its own
		/// bit. ALIGN_LEFT | ALIGN_TOP gives 9, and both flags can still be read back from it.
		/// </summary>
		[PlatformConst(24)]
		public const int ALIGN_LEFT = 1;

		[PlatformConst(29)]
		public const int ALIGN_RIGHT = 2;

		[PlatformConst(34)]
		public const int ALIGN_CENTER = 4;

		[PlatformConst(39)]
		public const int ALIGN_TOP = 8;

		[PlatformConst(44)]
		public const int ALIGN_BOTTOM = 16;

		/// <summary>
		/// Values repeat across groups: COLLAPSED and ALIGN_RIGHT are both 2, and VISIBLE,
		/// HORIZONTAL, SCROLL_NONE and STRETCH_NONE are all 0. A bare number therefore only has
		/// meaning next to the setting it is given for.
		/// </summary>
		[PlatformConst(50)]
		public const int COLLAPSED = 2;

		[PlatformConst(55)]
		public const int HIDDEN = 1;

		[PlatformConst(60)]
		public const int VISIBLE = 0;

		[PlatformConst(66)]
		public const int HORIZONTAL = 0;

		[PlatformConst(71)]
		public const int VERTICAL = 1;

		[PlatformConst(77)]
		public const int SCROLL_NONE = 0;

		[PlatformConst(82)]
		public const int SCROLL_VISIBLE = 1;

		[PlatformConst(87)]
		public const int SCROLL_AUTO = 2;

		/// <summary>
		/// Dock values start at 1, so 0 is not a dock value.
		/// </summary>
		[PlatformConst(93)]
		public const int DOCK_LEFT = 1;

		[PlatformConst(98)]
		public const int DOCK_RIGHT = 2;

		[PlatformConst(103)]
		public const int DOCK_TOP = 3;

		[PlatformConst(108)]
		public const int DOCK_BOTTOM = 4;

		[PlatformConst(114)]
		public const int STRETCH_NONE = 0;

		[PlatformConst(119)]
		public const int STRETCH_UNIFORM = 1;

		[PlatformConst(124)]
		public const int STRETCH_FILL = 2;

		/// <summary>
		/// Message, ShowMessage and ShowMessageRes reach _canvas.Messages directly, so they depend
		/// on a canvas having been supplied.
		/// </summary>
		private readonly FennelinCanvasControl _canvas;

		/// <summary>
		/// Handle of the wrapper around the canvas RootGrid. It stays 0 when no canvas is given,
		/// and in that case ElementRemove refuses handle 0.
		/// </summary>
		private int _rootGridHandle;

		private int _secondGridHandle;

		/// <summary>
		/// Raised by SetCaption with the caption text as event data. It is a public delegate field
		/// rather than an event, so any holder can replace or clear its subscriber list.
		/// </summary>
		public EventHandler<EventArgs<string>> OnCaption;

		/// <summary>
		/// RootGrid is registered before SecondGrid. Each wrapper gets a null parent and this
		/// module as owner, since these grids sit at the top of the element tree.
		/// </summary>
		public UIModule(Platform platform, FennelinCanvasControl canvas) : base(platform)
		{
			_canvas = canvas;
			if (_canvas != null)
			{
				_rootGridHandle = Handles.Add(new GridElementRoot(null, this, _canvas.RootGrid, null)).Handle;
				_secondGridHandle = Handles.Add(new GridElementRoot(null, this, _canvas.SecondGrid, null)).Handle;
			}
		}

		/// <summary>
		/// Chains to the main constructor with a null platform and a null canvas. Neither root grid
		/// is registered, so both handles stay 0.
		/// </summary>
		public UIModule()
			: this(null, null)
		{
		}

		[PlatformFunction(148)]
		public void SetCaption(string message)
		{
			// With no subscribers, the null-conditional operator skips the call and the caption is
			// dropped.
			OnCaption?.Invoke(this, new EventArgs<string>(message));
		}

		[PlatformFunction(157)]
		public void Message(LuaTableWrapper settings)
		{
			// The settings table is passed through unchanged. ShowMessage builds the same kind of
			// table from positional arguments instead.
			_canvas.Messages.Show(Platform, settings);
		}

		[PlatformFunction(166)]
		public void ShowMessage(params object[] args)
		{
			// Positional arguments map to title, message, background, duration and click. The as
			// casts turn a wrong-typed entry into null instead of throwing. Missing title and
			// message default to empty strings; the rest default to null. Example:
			// ShowMessage("Saved") gives title "Saved", message "", and null background, duration
			// and click.
			string title = ((args.Length != 0) ? (args[0] as string) : string.Empty);
			string message = ((args.Length > 1) ? (args[1] as string) : string.Empty);
			string background = ((args.Length > 2) ? (args[2] as string) : null);
			// A Lua number arrives as a double or a long.
			int? duration = ((args.Length > 3) ? Core.Utils.LuaHelper.GetInt32(args[3]) : null);
			LuaFunction onClick = ((args.Length > 4) ? (args[4] as LuaFunction) : null);
			// The table is filled with the keys title, message, background, duration and click,
			// then handed to Messages.Show, the same sink that Message uses.
			LuaTableWrapper luaTableWrapper = new LuaTableWrapper();
			if (luaTableWrapper != null)
			{
				luaTableWrapper["title"] = title;
				luaTableWrapper["message"] = message;
				luaTableWrapper["background"] = background;
				luaTableWrapper["duration"] = duration;
				luaTableWrapper["click"] = onClick;
				_canvas.Messages.Show(Platform, luaTableWrapper);
			}
		}

		[PlatformFunction(189)]
		public void ShowMessageRes(params object[] args)
		{
			// Only the first two entries, title and message, are treated as resource keys. Their
			// lookups overwrite those slots in the same args array, and the array then goes to
			// ShowMessage, so background, duration and click pass through untouched. Example:
			// ShowMessageRes("k1") becomes ShowMessage with the resource string for "k1" as title.
			if (args.Length != 0)
			{
				args[0] = Platform.Resources.GetString(args[0] as string);
			}
			if (args.Length > 1)
			{
				args[1] = Platform.Resources.GetString(args[1] as string);
			}
			ShowMessage(args);
		}

		/// <summary>
		/// Every create function follows this pattern. The lambda receives the already-resolved
		/// parent and builds the element with this module as owner and null as the third argument.
		/// ElementCreate handles registration, attaching and returning the handle.
		/// </summary>
		[PlatformFunction(204)]
		public int TabCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new TabElement(parent, this, null, settings));
		}

		[PlatformFunction(215)]
		public int TabPageCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new TabPageElement(parent, this, null, settings));
		}

		/// <summary>
		/// The typed Update, Remove, Value and Text wrappers all resolve the handle as a plain
		/// UIElement, so they do not check the element kind. For example, LabelUpdate given a
		/// button handle updates that button.
		/// </summary>
		[PlatformFunction(226)]
		public int TabPageUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(240)]
		public int GridCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new GridElement(parent, this, null, settings));
		}

		[PlatformFunction(251)]
		public int GridUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(261)]
		public int GridRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(272)]
		public int GridNotScrollCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new GridNotScrollElement(parent, this, null, settings));
		}

		[PlatformFunction(283)]
		public int GridNotScrollUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(293)]
		public int GridNotScrollRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(307)]
		public int StackPanelCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new StackPanelElement(parent, this, null, settings));
		}

		[PlatformFunction(318)]
		public int StackPanelUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(328)]
		public int StackPanelRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(342)]
		public int LabelCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new LabelElement(parent, this, null, settings));
		}

		[PlatformFunction(353)]
		public int LabelUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(363)]
		public int LabelRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(373)]
		public string LabelText(int handle)
		{
			return GetText(handle);
		}

		[PlatformFunction(387)]
		public int ButtonCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new ButtonElement(parent, this, null, settings));
		}

		[PlatformFunction(398)]
		public int ButtonUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(408)]
		public int ButtonRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(418)]
		public string ButtonText(int handle)
		{
			return GetText(handle);
		}

		[PlatformFunction(432)]
		public int TextBoxCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new TextBoxElement(parent, this, null, settings));
		}

		[PlatformFunction(443)]
		public int TextBoxUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(453)]
		public int TextBoxRemove(int handle)
		{
			return ElementRemove(handle);
		}

		/// <summary>
		/// TextBoxValue goes through GetValue and returns an object, while TextBoxText goes through
		/// GetText and returns a string. What each one yields is decided by the element.
		/// </summary>
		[PlatformFunction(463)]
		public object TextBoxValue(int handle)
		{
			return GetValue(handle);
		}

		[PlatformFunction(473)]
		public string TextBoxText(int handle)
		{
			return GetText(handle);
		}

		[PlatformFunction(487)]
		public int ComboBoxCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new ComboBoxElement(parent, this, null, settings));
		}

		[PlatformFunction(498)]
		public int ComboBoxUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(508)]
		public int ComboBoxRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(518)]
		public object ComboBoxValue(int handle)
		{
			return GetValue(handle);
		}

		[PlatformFunction(532)]
		public int ImageCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new ImageElement(parent, this, null, settings));
		}

		[PlatformFunction(543)]
		public int ImageUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(553)]
		public int ImageRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(567)]
		public int SliderCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new SliderElement(parent, this, null, settings));
		}

		[PlatformFunction(578)]
		public int SliderUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(588)]
		public int SliderRemove(int handle)
		{
			return ElementRemove(handle);
		}

		/// <summary>
		/// The as double? cast yields null unless the element's value is a boxed double. For
		/// example, a boxed int 5 produces null, not 5.0.
		/// </summary>
		[PlatformFunction(598)]
		public double? SliderValue(int handle)
		{
			return GetValue(handle) as double?;
		}

		[PlatformFunction(612)]
		public int SpeedoCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new SpeedoElement(parent, this, null, settings));
		}

		[PlatformFunction(623)]
		public int SpeedoUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(633)]
		public int SpeedoRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(643)]
		public double? SpeedoValue(int handle)
		{
			return GetValue(handle) as double?;
		}

		[PlatformFunction(657)]
		public int CheckBoxCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new CheckBoxElement(parent, this, null, settings));
		}

		[PlatformFunction(668)]
		public int CheckBoxUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(678)]
		public int CheckBoxRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(688)]
		public object CheckBoxValue(int handle)
		{
			return GetValue(handle);
		}

		[PlatformFunction(702)]
		public int DigitPanelCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new DigitPanelElement(parent, this, null, settings));
		}

		[PlatformFunction(713)]
		public int DigitPanelUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(723)]
		public int DigitPanelRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(733)]
		public object DigitPanelValue(int handle)
		{
			return GetValue(handle);
		}

		[PlatformFunction(747)]
		public int TableCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new TableElement(parent, this, null, settings));
		}

		[PlatformFunction(758)]
		public int TableUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		/// <summary>
		/// Unlike TableUpdate, which goes through ElementUpdate's UIElement lookup, this resolves
		/// the handle specifically as a TableElement before updating columns.
		/// </summary>
		[PlatformFunction(768)]
		public void TableUpdateColumns(int handle, LuaTableWrapper settings)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<TableElement>(handle).UpdateColumns(settings);
			});
		}

		/// <summary>
		/// The CSV text is built first. A null or empty fileName then sends it to a save dialog;
		/// otherwise it is written to the given name. The method returns whatever the chosen IO
		/// call returns.
		/// </summary>
		[PlatformFunction(779)]
		public int TableSaveCsv(int handle, string fileName = "")
		{
			string csv = Handles.Get<TableElement>(handle).Element.GetCsv();
			if (string.IsNullOrEmpty(fileName))
			{
				return Platform.IO.SaveFileDialog(csv);
			}
			return Platform.IO.SaveFile(fileName, csv);
		}

		[PlatformFunction(794)]
		public int TableRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(808)]
		public int ChartCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new ChartElement(parent, this, null, settings));
		}

		/// <summary>
		/// The chart functions name their first parameter parentHandle, but it is the chart's own
		/// handle, resolved as a ChartElement. This one returns AddLine's int result through
		/// UITools.Invoke.
		/// </summary>
		[PlatformFunction(819)]
		public int ChartAddLine(int parentHandle, LuaTableWrapper settings)
		{
			return UITools.Invoke(() => Handles.Get<ChartElement>(parentHandle).AddLine(settings));
		}

		[PlatformFunction(825)]
		public void ChartAddTag(int parentHandle, LuaTableWrapper settings)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<ChartElement>(parentHandle).AddTag(settings);
			});
		}

		[PlatformFunction(837)]
		public void ChartUpdateLine(int parentHandle, int lineHandle, LuaTableWrapper settings)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<ChartElement>(parentHandle).UpdateLine(lineHandle, settings);
			});
		}

		/// <summary>
		/// Point and line-visibility calls go straight to the inner Element, while AddLine, AddTag
		/// and UpdateLine are called on the ChartElement wrapper itself.
		/// </summary>
		[PlatformFunction(849)]
		public void ChartAddPoint(int parentHandle, int line, double x, double y)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<ChartElement>(parentHandle).Element.AddPoint(line, x, y);
			});
		}

		[PlatformFunction(860)]
		public void ChartAddPoints(int parentHandle, int line, LuaTableWrapper points)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<ChartElement>(parentHandle).Element.AddPoints(line, points);
			});
		}

		[PlatformFunction(870)]
		public void ChartClearPoints(int parentHandle, int line)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<ChartElement>(parentHandle).Element.ClearPoints(line);
			});
		}

		[PlatformFunction(879)]
		public void ChartAcceptChanges(int parentHandle)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<ChartElement>(parentHandle).Element.Accept();
			});
		}

		[PlatformFunction(889)]
		public void ChartShowLine(int parentHandle, int line)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<ChartElement>(parentHandle).Element.ShowLine(line);
			});
		}

		[PlatformFunction(899)]
		public void ChartHideLine(int parentHandle, int line)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<ChartElement>(parentHandle).Element.HideLine(line);
			});
		}

		[PlatformFunction(909)]
		public void ChartToggleLine(int parentHandle, int line)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<ChartElement>(parentHandle).Element.ToggleLine(line);
			});
		}

		[PlatformFunction(920)]
		public int ChartUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(930)]
		public int ChartRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(944)]
		public int Model3DViewerCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new Model3DViewerElement(parent, this, null, settings));
		}

		[PlatformFunction(955)]
		public int Model3DViewerUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(965)]
		public int Model3DViewerRemove(int handle)
		{
			return ElementRemove(handle);
		}

		/// <summary>
		/// The rotate, move, scale and restore functions forward the raw numbers to the viewer's
		/// inner Element without checking them.
		/// </summary>
		[PlatformFunction(976)]
		public void Model3DViewerRotate(int handle, double x, double y)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<Model3DViewerElement>(handle).Element.Rotate(x, y);
			});
		}

		[PlatformFunction(988)]
		public void Model3DViewerMove(int handle, double x, double y, double z)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<Model3DViewerElement>(handle).Element.Move(x, y, z);
			});
		}

		[PlatformFunction(998)]
		public void Model3DViewerScale(int handle, double s)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<Model3DViewerElement>(handle).Element.Scale(s);
			});
		}

		[PlatformFunction(1007)]
		public void Model3DViewerRestore(int handle)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<Model3DViewerElement>(handle).Element.Restore();
			});
		}

		[PlatformFunction(1021)]
		public int PropertyCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new PropertyElement(parent, this, null, settings));
		}

		[PlatformFunction(1032)]
		public int PropertyUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(1042)]
		public int PropertyRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(1052)]
		public object PropertyValue(int handle)
		{
			return GetValue(handle);
		}

		[PlatformFunction(1066)]
		public int PropertyComboBoxCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new PropertyComboBoxElement(parent, this, null, settings));
		}

		[PlatformFunction(1077)]
		public int PropertyComboBoxUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(1087)]
		public int PropertyComboBoxRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(1097)]
		public object PropertyComboBoxValue(int handle)
		{
			return GetValue(handle);
		}

		[PlatformFunction(1111)]
		public int PropertyCheckBoxCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new PropertyCheckBoxElement(parent, this, null, settings));
		}

		[PlatformFunction(1122)]
		public int PropertyCheckBoxUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(1132)]
		public int PropertyCheckBoxRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(1142)]
		public object PropertyCheckBoxValue(int handle)
		{
			return GetValue(handle);
		}

		[PlatformFunction(1156)]
		public int ProgressCreate(int parentHandle, LuaTableWrapper settings)
		{
			return ElementCreate(parentHandle, (UIElement parent) => new ProgressElement(parent, this, null, settings));
		}

		[PlatformFunction(1167)]
		public int ProgressUpdate(int handle, LuaTableWrapper settings)
		{
			return ElementUpdate(handle, settings);
		}

		[PlatformFunction(1177)]
		public int ProgressRemove(int handle)
		{
			return ElementRemove(handle);
		}

		[PlatformFunction(1187)]
		public object ProgressValue(int handle)
		{
			return GetValue(handle);
		}

		/// <summary>
		/// Always returns 0 after the update runs, so the return value cannot tell callers whether
		/// the update did anything.
		/// </summary>
		[PlatformFunction(1200)]
		public int ElementUpdate(int handle, LuaTableWrapper settings)
		{
			UITools.Invoke(delegate
			{
				Handles.Get<UIElement>(handle).Update(settings);
			});
			return 0;
		}

		/// <summary>
		/// Returns 0 both when the removal is refused and when it runs, so a refusal only shows up
		/// in the error log.
		/// </summary>
		[PlatformFunction(1211)]
		public int ElementRemove(int handle)
		{
			// Both root grids are protected: they have no parent to be removed from.
			if (handle == _rootGridHandle || handle == _secondGridHandle)
			{
				Platform.LogError("Can't remove root grid.");
				return 0;
			}
			UITools.Invoke(delegate
			{
				Handles.Get<UIElement>(handle).Remove();
			});
			return 0;
		}

		/// <summary>
		/// Returns the element's runtime class name, for example "LabelElement" for a handle from
		/// LabelCreate or "GridElementRoot" for ROOT_GRID_HANDLE. Returns null when Contains finds
		/// no UIElement under the handle, which lets a script probe a handle.
		/// </summary>
		[PlatformFunction(1229)]
		public string ElementType(int handle)
		{
			if (Handles.Contains<UIElement>(handle))
			{
				return Handles.Get<UIElement>(handle).GetType().Name;
			}
			return null;
		}

		[PlatformFunction(1243)]
		public object ElementGetTag(int handle)
		{
			return UITools.Invoke(() => Handles.Get<UIElement>(handle).Tag);
		}

		[PlatformFunction(1253)]
		public void ElementSetTag(int handle, object tag)
		{
			// The explicit object type argument selects the value-returning Invoke overload,
			// because an assignment lambda yields the assigned tag. That result is discarded here.
			UITools.Invoke<object>(() => Handles.Get<UIElement>(handle).Tag = tag);
		}

		/// <summary>
		/// Runs in one order inside a single UITools.Invoke call: resolve the parent, build the
		/// child from it, register the child to obtain its handle, then attach it to the parent.
		/// The value returned is the child's handle, never the parent's. If the factory throws,
		/// nothing is registered.
		/// </summary>
		private int ElementCreate(int parentHandle, Func<UIElement, UIElement> func)
		{
			return UITools.Invoke(delegate
			{
				UIElement parent = Handles.Get<UIElement>(parentHandle);
				UIElement child = func(parent);
				LuaElement luaElement = Handles.Add(child);
				parent.AddChild(child);
				return luaElement.Handle;
			});
		}

		/// <summary>
		/// Shared by every Value wrapper. It resolves the handle as a plain UIElement and returns
		/// whatever that element's GetValue yields, so the result's type varies by element.
		/// </summary>
		private object GetValue(int handle)
		{
			return UITools.Invoke(() => Handles.Get<UIElement>(handle).GetValue());
		}

		/// <summary>
		/// Shared by the Text wrappers, in the same way GetValue is shared by the Value wrappers.
		/// </summary>
		private string GetText(int handle)
		{
			return UITools.Invoke(() => Handles.Get<UIElement>(handle).GetText());
		}

		/// <summary>
		/// Marked as a constant, but it reads the field at call time. The value is the one the
		/// constructor assigned, or 0 when no canvas was given.
		/// </summary>
		[PlatformConst(1283)]
		public int ROOT_GRID_HANDLE
		{
			get
			{
				return _rootGridHandle;
			}
		}

		[PlatformConst(1291)]
		public int SECOND_GRID_HANDLE
		{
			get
			{
				return _secondGridHandle;
			}
		}

		/// <summary>
		/// The same control passed to the constructor, or null after the parameterless constructor.
		/// </summary>
		public FennelinCanvasControl Canvas
		{
			get
			{
				return _canvas;
			}
		}
	}
}
