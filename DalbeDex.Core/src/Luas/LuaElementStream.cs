/*
 * Abstract byte buffer exposed to Lua, with offset-and-length reads, writes and fills, per-range
 * state flags, and the byte-position tables that multi-byte readers and writers use to place each
 * byte.
 */
namespace DalbeDex.Luas
{
    public abstract class LuaElementStream : LuaElement
    {
        public abstract byte[] Read(int offset, int length);
        public abstract void Write(int offset, int length, byte[] data);
        public abstract void Fill(int offset, int length, byte value);

        public abstract void SetState(int offset, int length, byte state);
        public abstract int GetState(int offset, int length);

        public abstract int Length { get; }
        public abstract byte[] ByteOrder16 { get; }
        public abstract byte[] ByteOrder32 { get; }
    }
}
