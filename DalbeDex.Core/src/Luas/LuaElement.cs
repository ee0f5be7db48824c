using System;

namespace DalbeDex.Luas
{
    /// <summary>
    /// An object a script reaches by its handle. The list it is added to sets Owner and Handle.
    /// </summary>
    public class LuaElement : IDisposable
    {
        public int Handle { get; set; }

        public List Owner { get; internal set; }

        /// <summary>
        /// Removing the parent from its list removes this element first.
        /// </summary>
        public LuaElement Parent { get; protected set; }

        public virtual void Dispose()
        {
        }
    }
}
