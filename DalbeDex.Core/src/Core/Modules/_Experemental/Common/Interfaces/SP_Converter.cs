/*
 * The untyped contract the factory hands out to move values between Lua, property lists and .NET
 * types.
 */
using System;

namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    public interface SP_Converter
    {
        object FromLua(object value);
        object ToLua(object value);
        object FromPropertyList(SP_PropertyList value);
        Type BaseType { get; }
    }
}
