/*
 * Exposes general helpers to Lua scripts as a platform module: printing, logging and script
 * loading forwarded to the owning Platform, a byte-table-to-hex converter, a tick counter, and
 * conversions between strings, floats and fixed-width integers. The constants and functions carry
 * platform attributes whose argument is the order value the attribute constructors take. The
 * string parsers strip spaces first and let the .NET Parse methods throw on text they reject.
 * Conversions from double truncate through plain casts, and GetBits pulls a bit range out of a
 * number.
 */
using System;
using System.Linq;
using System.Globalization;
using DalbeDex.Core.Luas;
using DalbeDex.Utils;
using DalbeDex.Reflection.Attributes;
using DalbeDex.Platforms;

namespace DalbeDex.Modules
{
    [PlatformModule(11)]
    public class CoreModule : PlatformModule
    {
        public CoreModule(Platform platform) 
            : base(platform)
        {
        }

        /// <summary>
        /// Platform stays null on this path, so Print, Log and LoadScript work only on an instance
        /// built with a platform.
        /// </summary>
        public CoreModule() : this(null)
        {
        }
        [PlatformConst(17)]
        public static readonly int RESULT_OK = 0;
        [PlatformConst(22)]
        public static readonly int RESULT_ERROR = 1;


        [PlatformFunction(36)]
        public void Print(params object[] args)
        {
            Platform.Print(args);
        }
        [PlatformFunction(45)]
        public void Log(params object[] args)
        {
            Platform.Log(args); 
        }
        [PlatformFunction(54)]
        public void LoadScript(string fileName)
        {
            Platform.RunFile(fileName);
        }
        [PlatformFunction(64)]
        public string ToHex(LuaTableWrapper arr)
        {
            // Walks the table keys in the order Keys yields them and skips any entry GetByte
            // cannot read as a byte. Each byte becomes two uppercase hex digits, so values 10 and
            // 255 give "0AFF". An empty table gives an empty string.
            var result = string.Empty;
            foreach (var index in arr.Keys)
            {
                var b = arr.GetByte(index);
                if (b != null)
                    result += b.Value.ToString("X2");
            }
            return result;
        }
        [PlatformFunction(85)]
        public int TickCount()
        {
            return Environment.TickCount;
        }

        [PlatformFunction(97)]
        public double StrToFloat(string str)
        {
            // Both '.' and ',' become the current culture's decimal separator and spaces are
            // dropped, so "1 234,5" and "1234.5" both parse as 1234.5. Text holding both marks,
            // such as "1,234.5", ends up with two separators, and double.Parse throws.
            str = str.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                .Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                .Replace(" ", "");
            return double.Parse(str);
        }

        [PlatformFunction(111)]
        public int StrToInt32(string str)
        {
            // Only spaces are removed, so "1 000" parses as 1000. Other invalid text throws
            // FormatException, and values outside the type's range throw OverflowException.
            str = str.Replace(" ", "");
            return int.Parse(str);
        }
        [PlatformFunction(122)]
        public Int16 StrToInt16(string str)
        {
            str = str.Replace(" ", "");
            return Int16.Parse(str);
        }
        [PlatformFunction(133)]
        public Byte StrToInt8(string str)
        {
            // Parses into Byte, so only 0 to 255 is accepted and "-1" throws OverflowException.
            str = str.Replace(" ", "");
            return Byte.Parse(str);
        }
        [PlatformFunction(144)]
        public UInt32 StrToUInt32(string str)
        {
            str = str.Replace(" ", "");
            return UInt32.Parse(str);
        }
        [PlatformFunction(155)]
        public UInt16 StrToUInt16(string str)
        {
            str = str.Replace(" ", "");
            return UInt16.Parse(str);
        }
        [PlatformFunction(166)]
        public Boolean StrToBool(string str)
        {
            // The comparison ignores case; any other text, such as "1" or "yes", yields false.
            return str.ToLower() == "true";
        }


        [PlatformFunction(180)]
        public string FloatToStr(double obj, string format = "")
        {
            // An empty format gives the general format in the current culture.
            return obj.ToString(format);
        }
        [PlatformFunction(191)]
        public string Int32ToStr(int obj, string format = "")
        {
            return obj.ToString(format);
        }
        [PlatformFunction(202)]
        public string UInt32ToStr(uint obj, string format = "")
        {
            return obj.ToString(format);
        }
        [PlatformFunction(213)]
        public string Int16ToStr(Int16 obj, string format = "")
        {
            return obj.ToString(format);
        }
        [PlatformFunction(224)]
        public string UInt16ToStr(double obj, string format = "")
        {
            // Takes a double and truncates it, so 65.9 becomes "65".
            return ((UInt16)obj).ToString(format);
        }
        [PlatformFunction(235)]
        public string Int8ToStr(Byte obj, string format = "")
        {
            return obj.ToString(format);
        }
        [PlatformFunction(245)]
        public string BoolToStr(bool obj)
        {
            // bool.ToString gives "True" or "False"; lowering it yields the "true" that StrToBool
            // accepts.
            return obj.ToString().ToLower();
        }

        [PlatformFunction(258)]
        public int FloatToInt32(double obj)
        {
            // The cast truncates toward zero, so -2.7 gives -2.
            return (int)obj;
        }
        [PlatformFunction(268)]
        public Int16 FloatToInt16(double obj)
        {
            return (Int16)obj;
        }
        [PlatformFunction(278)]
        public Byte FloatToInt8(double obj)
        {
            // Truncates into Byte, so 3.9 gives 3.
            return (Byte)obj;
        }
        [PlatformFunction(288)]
        public UInt32 FloatToUInt32(double obj)
        {
            return (UInt32)obj;
        }
        [PlatformFunction(298)]
        public UInt16 FloatToUInt16(double obj)
        {
            return (UInt16)obj;
        }

        [PlatformFunction(311)]
        public double Int32ToFloat(int obj)
        {
            return (double)obj;
        }
        [PlatformFunction(321)]
        public double UInt32ToFloat(uint obj)
        {
            return (double)obj;
        }
        [PlatformFunction(331)]
        public double Int16ToFloat(Int16 obj)
        {
            return (double)obj;
        }
        [PlatformFunction(341)]
        public double UInt16ToFloat(double obj)
        {
            // Returns the value unchanged because the parameter is already a double.
            return obj;
        }
        [PlatformFunction(351)]
        public double Int8ToFloat(Byte obj)
        {
            return (double)obj;
        }

        [PlatformFunction(365)]
        public double GetBits(double num, int from, int to)
        {
            // Builds a mask of (to - from + 1) one-bits shifted up to position from. The number is
            // then truncated to UInt32, masked and shifted back down. For 180 (binary 10110100)
            // with from 2 and to 4, the mask is 0x1C, 180 & 0x1C is 20, and 20 >> 2 gives 5.
            var mask = ((1 << to - from + 1) - 1) << from;
            return ((((UInt32)num) & mask)) >> from;
        }
    }
}
