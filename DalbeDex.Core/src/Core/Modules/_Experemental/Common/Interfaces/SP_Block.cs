/*
 * A byte store that scripts read and write one index at a time or by range. The range calls take a
 * Lua callback, and OnRead and OnWrite are its events.
 */
using NLua;

namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    public interface SP_Block : SP_Object
    {
        byte Get(int index);
        void Set(int index, byte value);
        byte[] Read(int offset, int size, LuaFunction callback);
        void Write(int offset, byte[] data, LuaFunction callback);
        void Fill(int offset, int size, byte value, LuaFunction callback);

        SP_ObjectProperty<int> Size { get; }
        SP_ObjectEventProperty OnRead { get; }
        SP_ObjectEventProperty OnWrite { get; }
    }
}
