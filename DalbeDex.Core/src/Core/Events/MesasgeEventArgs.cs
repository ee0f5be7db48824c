/*
 * Carries log message arguments with the time they were created, and renders them as text. Lua
 * tables are printed as indented blocks, one key per line, and numeric type IDs are replaced by
 * names looked up in the factory.
 */
using System;
using System.Linq;
using DalbeDex.Core.Luas;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Utils;
using DalbeDex.Utils;

namespace DalbeDex.Core.Events
{
	public class MesasgeEventArgs : EventArgs
	{
		/// <summary>
		/// When a table has a "__sp_private" subtable, that subtable's keys are printed instead of
		/// the table's own, and its "type" key is shown as the factory object's name. Nested values
		/// recurse with the prefix extended by one tab. For example, {a=1} with a two-space tab
		/// gives "{\n  a = 1\n}".
		/// </summary>
		private static string ToString(SP_Factory factory, string tab, object obj, string prefix = "")
		{
			if (obj == null) return "null";

			if (obj is LuaTableWrapper tableWrapper)
			{
				var privateContext = tableWrapper.GetTable("__sp_private");
				var tablePrivate = privateContext ?? tableWrapper;

				var s = string.Empty;

				foreach (var k in tablePrivate.Keys)
				{
					var keyVal = k;

					if (s != string.Empty) s += ",\n";

					s += $"{tab}{prefix}{keyVal} = ";

					if (privateContext != null && keyVal.Equals("type"))
					{
						var typeId = privateContext.GetInt32("type");
						var typeObject = factory.Objects[typeId.Value];
						s += typeObject.Name.Value;
					}
					else
					{
						s += ToString(factory, tab, tablePrivate[keyVal], prefix + tab);
					}
				}

				return "{\n" + s + "\n" + prefix + "}";
			}

			return obj.ToString();
		}


		public object[] Args { get; private set; }
		public DateTime Ts { get; private set; }
		public bool IsError { get; set; }

		public MesasgeEventArgs(object[] args)
		{
			Args = args;

			// The timestamp uses local time from when the args object is built, not from when the
			// message is rendered.
			Ts = DateTime.Now;
		}

		public MesasgeEventArgs(string message)
		{
			Args = new object[] { message };

			Ts = DateTime.Now;
		}


		public MesasgeEventArgs(object message)
		{
			Args = new[] { message };

			Ts = DateTime.Now;
		}


		public string GetMessage(SP_Factory factory, string tab, bool ts = false)
		{
			// Each argument is rendered separately and joined with single spaces; an empty Args,
			// going by IsNullOrEmpty, yields "null".
			var message = Args.IsNullOrEmpty() ? "null" : string.Join(" ", Args.Select(a => ToString(factory, tab, a)));

			// With ts set, the message gets a prefix such as "14:05:09.1234: ".
			if (ts) message = Ts.ToString(@"HH:mm:ss.ffff") + ": " + message;

			return message;
		}
	}
}
