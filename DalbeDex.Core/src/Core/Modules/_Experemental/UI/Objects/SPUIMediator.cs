/*
 * Mediator SPObject sharing a UI object's factory. Its properties are SPUIObjectProperty instances
 * owned by that parent. Control is the parent's control cast with as, so it is null when that
 * control isn't a T.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.UI.Props;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
	public class SPUIMediator<T> : SPObject 
		where T : class
	{
		private readonly SPUIObject _parent;

		public SPUIMediator(SPUIObject parent) : base(parent.Factory)
		{
			_parent = parent;
		}

		protected override SP_ObjectProperty<T1> CreateProperty<T1>(string name, T1 value)
		{
			return new SPUIObjectProperty<T1>(_parent, name, value);
		}

		public T Control { get { return _parent.Control as T; } }

		public SPUIObject Parent { get { return _parent; } }
	}
}
