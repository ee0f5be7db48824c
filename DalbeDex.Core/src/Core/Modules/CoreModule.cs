/*
 * Gives Lua scripts their core calls: printing and logging, stopping and restarting the platform,
 * loading script files, and conversions between strings and numbers. Print and Log do no output of
 * their own; they wrap their arguments and raise OnPrint or OnLog for whatever the host has
 * attached. Exit and Restart run Platform.Stop or Platform.Start off the calling thread and report
 * the outcome back through Log. The conversion helpers are stateless and throw on input they
 * cannot parse.
 */
using DalbeDex.Core.Events;
using DalbeDex.Core.Platforms;
using DalbeDex.Core.Reflection.Attributes;
using System;
using NLua;
using DalbeDex.Core.Utils;
using System.Globalization;

namespace DalbeDex.Core.Modules
{
    [PlatformModule]
    public class CoreModule : PlatformModule
    {
        public CoreModule(Platform platform) : base(platform)
        {

        }

        /// <summary>
        /// Raised by Log, which also carries the messages that Exit and Restart write about their
        /// own outcome.
        /// </summary>
        public event MesasgeEventHandler OnLog;

        public event MesasgeEventHandler OnPrint;

        [PlatformConst]
        public static readonly int RESULT_OK = 0;

        [PlatformConst]
        public static readonly int RESULT_ERROR = 1;

        [PlatformFunction]
        public void Print(params object[] args)
        {
            // Nothing happens when no handler is attached; handlers receive the arguments exactly
            // as passed, wrapped in one MesasgeEventArgs.
            if (OnPrint != null)
                OnPrint(this, new MesasgeEventArgs(args));
        }

        [PlatformFunction]
        public void Log(params object[] args)
        {
            if (OnLog != null)
                OnLog(this, new MesasgeEventArgs(args));
        }
        
        [PlatformFunction]
        public void Exit(int? code)
        {
            // BeginInvoke queues Platform.Stop, so Exit returns before the stop has finished.
            // EndInvoke in the callback rethrows any exception from Stop, which then goes to Log
            // instead of being lost on the worker thread.
            Action act = () => Platform.Stop();
            act.BeginInvoke(ar =>
            {
                try
                {
                    act.EndInvoke(ar);
                    // The code is used only in the log text: 3 gives "Platform exit with code 3.",
                    // and null gives "Platform exit.".
                    var codeStr = !code.HasValue ? String.Empty : string.Format(" with code {0}", code.Value);
                    Log(string.Format("Platform exit{0}.", codeStr));
                }
                catch (Exception ex)
                {
                    Log("Platform exit fail: ", ex);
                }
            }, null);
        }

        [PlatformFunction]
        public void Restart()
        {
            // Platform.Start runs the same asynchronous way as Stop does in Exit, but only a
            // failure is logged.
            Action act = () => Platform.Start();
            act.BeginInvoke(ar => { 
                try
                {
                    act.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    Log("Platform restart fail: ", ex);
                }
            }, null);
        }

        [PlatformFunction]
        public void LoadScript(string fileName)
        {
            Platform.RunFile(fileName);
        }

        [PlatformFunction]
        public string ToHex(LuaTable arr)
        {
            string hex = string.Empty;
            // Bytes are appended in the order that arr.Keys yields them, and entries for which
            // GetByte returns null are skipped. Each byte becomes two uppercase digits, so the
            // values 10 and 255 give "0AFF", and an empty table gives "".
            foreach (var i in arr.Keys)
            {
                var b = LuaHelper.GetByte(arr, i);

                if (b.HasValue)
                {
                    hex += b.Value.ToString("X2");
                }
            }
            return hex;
        }

        [PlatformFunction]
        public double StrToFloat(string str)
        {
            // Both '.' and ',' become the current culture's decimal separator and spaces are
            // removed, so "1,5", "1.5" and "1 .5" all parse to 1.5 under any culture. "1,000.5"
            // ends with two separators, and double.Parse throws.
            str = str.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                     .Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                     .Replace(" ", "");
            return double.Parse(str);
        }

        [PlatformFunction]
        public int StrToInt32(string str)
        {
            // Only spaces are stripped, so "1 000" parses to 1000; any other text, or a value
            // outside the int range, makes int.Parse throw.
            str = str.Replace(" ", "");
            return int.Parse(str);
        }

        [PlatformFunction]
        public short StrToInt16(string str)
        {
            str = str.Replace(" ", "");
            return short.Parse(str);
        }

        [PlatformFunction]
        public byte StrToInt8(string str)
        {
            str = str.Replace(" ", "");
            // byte.Parse accepts only 0 to 255, so "300" and "-1" throw OverflowException.
            return byte.Parse(str);
        }

        [PlatformFunction]
        public uint StrToUInt32(string str)
        {
            str = str.Replace(" ", "");
            return uint.Parse(str);
        }

        [PlatformFunction]
        public ushort StrToUInt16(string str)
        {
            str = str.Replace(" ", "");
            return ushort.Parse(str);
        }

        [PlatformFunction]
        public bool StrToBool(string str)
        {
            // Only "true" in any letter case gives true; every other string gives false, and a
            // null string throws.
            return str.ToLower() == "true";
        }

        [PlatformFunction]
        public string FloatToStr(double obj, string format = "")
        {
            return obj.ToString(format);
        }

        [PlatformFunction]
        public string Int32ToStr(int obj, string format = "")
        {
            return obj.ToString(format);
        }

        [PlatformFunction]
        public string UInt32ToStr(uint obj, string format = "")
        {
            return obj.ToString(format);
        }

        [PlatformFunction]
        public string Int16ToStr(short obj, string format = "")
        {
            return obj.ToString(format);
        }

        [PlatformFunction]
        public string UInt16ToStr(double obj, string format = "")
        {
            return ((ushort)obj).ToString(format);
        }

        [PlatformFunction]
        public string Int8ToStr(byte obj, string format = "")
        {
            return obj.ToString(format);
        }

        [PlatformFunction]
        public string BoolToStr(bool obj)
        {
            // bool.ToString returns "True" or "False"; lowering it gives "true" or "false", which
            // StrToBool reads back as the same value.
            return obj.ToString().ToLower();
        }

        [PlatformFunction]
        public int FloatToInt32(double obj)
        {
            // The cast drops the fraction toward zero without rounding: 2.9 gives 2 and -2.9 gives
            // -2. The other FloatTo casts below work the same way.
            return (int)obj;
        }

        [PlatformFunction]
        public short FloatToInt16(double obj)
        {
            return (short)obj;
        }
        
        [PlatformFunction]
        public byte FloatToInt8(double obj)
        {
            return (byte)obj;
        }

        [PlatformFunction]
        public uint FloatToUInt32(double obj)
        {
            return (uint)obj;
        }

        [PlatformFunction]
        public ushort FloatToUInt16(double obj)
        {
            return (ushort)obj;
        }

        [PlatformFunction]
        public double Int32ToFloat(int obj)
        {
            return obj;
        }

        [PlatformFunction]
        public double UInt32ToFloat(uint obj)
        {
            return obj;
        }

        [PlatformFunction]
        public double Int16ToFloat(short obj)
        {
            return obj;
        }

        [PlatformFunction]
        public double UInt16ToFloat(double obj)
        {
            return obj;
        }
        
        [PlatformFunction]
        public double Int8ToFloat(byte obj)
        {
            return obj;
        }

        [PlatformFunction]
        public double GetBits(double num, int from, int to)
        {
            // Builds a mask covering bits from through to, both inclusive. For from = 4 and to = 7
            // the mask is ((1 << 4) - 1) << 4 = 0xF0; with num = 0xAB, 0xAB & 0xF0 = 0xA0, and
            // shifting right by 4 gives 10.
            int mask = ((1 << ((to - from) + 1)) - 1) << from;

            return ((uint)num & mask) >> from;
        }
    }
}
