using System;
using System.Linq;
using NLua;
using DalbeDex.Core.Utils;
using DalbeDex.Platforms;

namespace DalbeDex.Utils
{
    /// <summary>
    /// Byte arrays to and from script arrays (keys 1..n).
    /// </summary>
    public static class LuaTableExtension
    {
        /// <summary>
        /// Reads keys 1, 2, ... up to the first missing one. Numbers arrive as long or double.
        /// </summary>
        public static byte[] ToByteArray(this LuaTable table)
        {
            return LuaHelper.ToArray(table).Select(Convert.ToByte).ToArray();
        }

        /// <summary>
        /// Builds a new script table; call it on the script's thread.
        /// </summary>
        public static LuaTable ToTable(this byte[] data, Platform platform)
        {
            var table = platform.NewTable();
            for (int i = 0; i < data.Length; i++)
            {
                table[i + 1] = (long)data[i];
            }
            return table;
        }
    }
}
