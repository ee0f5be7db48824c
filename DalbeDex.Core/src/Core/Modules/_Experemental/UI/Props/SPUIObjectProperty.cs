/*
 * Object property for UI objects that routes change notification through SPUIHelper.Invoke:
 * OnValueChanged wraps a private call to the base implementation, so ValueChanged subscribers run
 * inside that helper. The two-argument constructor starts at default(T).
 */
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.UI.Objects;

namespace DalbeDex.Core.Modules._Experemental.UI.Props
{
	public class SPUIObjectProperty<T> : SPObjectProperty<T>
	{

		public SPUIObjectProperty(SPUIObjectBase owner, string name, T value)
			: base(owner, name, value)
		{
		}

		public SPUIObjectProperty(SPUIObjectBase owner, string name)
			: this(owner, name, default(T))
		{
		}

		protected override void OnValueChanged(SPValueEventArgs<T> args)
		{
			SPUIHelper.Invoke(() => RaiseBaseValueChanged(args));
		}

		private void RaiseBaseValueChanged(SPValueEventArgs<T> args)
		{
			base.OnValueChanged(args);
		}

	}
}
