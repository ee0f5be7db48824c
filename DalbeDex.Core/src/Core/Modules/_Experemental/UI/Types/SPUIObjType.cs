using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.SP.Types;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
using DalbeDex.Core.Modules._Experemental.UI.Objects;
using DalbeDex.Core.Modules._Experemental.UI.Styles;

namespace DalbeDex.Core.Modules._Experemental.UI.Types
{
	public class SPUIObjType<TUIObj> : SPObjType<TUIObj>
		where TUIObj : SPUIObject
	{
		public SPUIObjType(SP_Factory factory) : base(factory)
		{
		}

		/// <summary>
		/// The object builds its control and reads and subscribes it in its constructor, so the
		/// whole creation runs on the UI thread, whichever thread the script runs on.
		/// </summary>
		protected override SP_Object CreateInternal(SP_PropertyList properties)
		{
			SP_Object obj = null;
			SPUIHelper.Invoke(() => obj = base.CreateInternal(properties));
			return obj;
		}

		public TUIObj Attach<TUIControl>(TUIControl control) where TUIControl : ISPUIControl
		{
			// Reflection needs TUIObj to have a public constructor taking (SP_Factory, control); a
			// mismatch only fails at run time.
			TUIObj obj = (TUIObj)System.Activator.CreateInstance(typeof(TUIObj), new object[] { Factory, control });
			// Marks the new object as belonging to this type, so later type lookups on it resolve
			// here.
			obj.Type.Value = this;
			return obj;
		}
	}
}
