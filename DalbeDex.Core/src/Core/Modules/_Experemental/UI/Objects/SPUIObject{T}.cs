/*
 * Generic and container bases that tie each UI object to a typed control: the generic forms create
 * their control with a parameterless constructor and expose it through a typed view. The container
 * base also keeps an ordered, duplicate-free list of child objects.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public abstract class SPUIObject<T> : SPUIObject where T : class, ISPUIControl, new()
    {

        public SPUIObject(SP_Factory factory, SP_UI_STYLE defaultStyle, T control) : base(factory, defaultStyle, control) { }

        protected override ISPUIControl CreateControl()
        {
            // The `new()` constraint on `T` lets this override build a default control without a
            // factory-specific constructor.
            return new T();
        }

        /// <summary>
        /// Hides the base `Control` with a typed view; the `as` cast yields null if the stored
        /// control is not a `T`.
        /// </summary>
        public new T Control => base.Control as T;
    }

    public abstract class SPUIObjectContainer : SPUIObject
    {
        /// <summary>
        /// Holds each child at most once, in the order it was added.
        /// </summary>
        private readonly System.Collections.Generic.List<SPUIObject> _children;

        public SPUIObjectContainer(SP_Factory factory, SP_UI_STYLE defaultStyle, ISPUIControlContainer control) : base(factory, defaultStyle, control)
        {
            _children = new System.Collections.Generic.List<SPUIObject>();
        }

        public void AddChild(SPUIObject child)
        {
            // A child already in the list is ignored, so adding it twice keeps a single entry.
            if (_children.IndexOf(child) < 0)
            {
                _children.Add(child);
            }
        }

        public void RemoveChild(SPUIObject child)
        {
            // `IndexOf` finds the first match; an object that is not a child gives -1 and nothing
            // is removed.
            var removeIndex = _children.IndexOf(child);
            if (removeIndex >= 0)
            {
                _children.RemoveAt(removeIndex);
            }
        }

        public void ClearChildren()
        {
            // Detaches each child by clearing its `Parent` rather than touching the list directly.
            // The walk goes from the last index down, so the lower indices still to be visited
            // stay valid if detaching a child removes it from `_children`.
            for (var i = _children.Count - 1; i >= 0; --i)
                _children[i].Parent.Value = null;
        }

        public new ISPUIControlContainer Control => base.Control as ISPUIControlContainer;
    }

    public abstract class SPUIObjectContainer<T> : SPUIObjectContainer where T : class, ISPUIControlContainer, new()
    {

        public SPUIObjectContainer(SP_Factory factory, SP_UI_STYLE defaultStyle, T control) : base(factory, defaultStyle, control) { }

        protected override ISPUIControl CreateControl()
        {
            return new T();
        }

        public new T Control => base.Control as T;
    }
}
