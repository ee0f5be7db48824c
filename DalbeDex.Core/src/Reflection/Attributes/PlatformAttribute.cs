using System;

namespace DalbeDex.Reflection.Attributes
{
    /// <summary>
    /// Base of the attributes that export a module member to Lua. Order sorts the members; Lua,
    /// when set, is the script name used instead of the default one.
    /// </summary>
    public abstract class PlatformAttribute : Attribute
    {
        public PlatformAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; private set; }

        public string Lua { get; set; }
    }
}
