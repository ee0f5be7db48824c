/*
 * Holds a copy of a Lua table as a dictionary that .NET code can read and change, and builds a Lua
 * table back from it. Nested tables become nested wrappers. A visited list on the way in and a
 * built map on the way out make a table reached twice, even through a cycle, map to one object.
 */
using System.Collections;
using System.Collections.Generic;
using NLua;

using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Utils;

namespace DalbeDex.Core.Luas
{
	public class LuaTableWrapper
	{
		private readonly Dictionary<object, object> _values;

		public LuaTableWrapper()
		{
			_values = new Dictionary<object, object>();
		}

		public LuaTableWrapper(LuaTable table) : this()
		{
			FromLua(table);
		}

		public void FromLua(LuaTable table)
		{
			FromLua(table, new List<KeyValuePair<LuaTable, LuaTableWrapper>>());
		}

		private void FromLua(LuaTable table, List<KeyValuePair<LuaTable, LuaTableWrapper>> visited)
		{
			// Clearing first makes a repeated call replace the contents rather than merge; a null
			// table leaves the wrapper empty.
			_values.Clear();
			if (table == null)
			{
				return;
			}

			// Recorded before the children, so a child pointing back here, as in t.self = t, gets
			// this wrapper instead of recursing without end.
			visited.Add(new KeyValuePair<LuaTable, LuaTableWrapper>(table, this));

			foreach (object key in table.Keys)
			{
				object value = table[key];

				if (value is LuaTable luaTable)
				{
					_values[key] = FindOrWrap(luaTable, visited);
				}
				else
				{
					_values[key] = value;
				}
			}
		}

		private static LuaTableWrapper FindOrWrap(LuaTable luaTable, List<KeyValuePair<LuaTable, LuaTableWrapper>> visited)
		{
			foreach (KeyValuePair<LuaTable, LuaTableWrapper> pair in visited)
			{
				if (pair.Key.Equals(luaTable))
				{
					return pair.Value;
				}
			}

			LuaTableWrapper wrapper = new LuaTableWrapper();
			wrapper.FromLua(luaTable, visited);
			return wrapper;
		}

		public LuaTable ToLua(SP_Factory factory)
		{
			return ToLua(factory, new Dictionary<LuaTableWrapper, LuaTable>());
		}

		private LuaTable ToLua(SP_Factory factory, Dictionary<LuaTableWrapper, LuaTable> built)
		{
			// Each call asks the platform for a new table rather than reusing the one the wrapper
			// was copied from.
			LuaTable table = factory.Platform.NewTable();
			built[this] = table;
			foreach (object key in _values.Keys)
			{
				object value = _values[key];

				if (value is LuaTableWrapper tableWrapper)
				{
					table[key] = built.TryGetValue(tableWrapper, out LuaTable existing) ? existing : tableWrapper.ToLua(factory, built);
				}
				else
				{
					table[key] = value;
				}
			}

			return table;
		}

		public ICollection Keys
		{
			get { return _values.Keys; }
		}

		public ICollection Values
		{
			get { return _values.Values; }
		}

		public object this[object key]
		{
			get
			{
				// A missing key gives null instead of throwing. Keys keep the types Lua gave, so a
				// key stored as long 1 is not found with int 1.
				if (!_values.ContainsKey(key))
				{
					return null;
				}

				return _values[key];
			}
			set
			{
				_values[key] = value;
			}
		}

		public object this[string key]
		{
			get
			{
				if (!_values.ContainsKey(key))
				{
					return null;
				}

				return _values[key];
			}
			set
			{
				_values[key] = value;
			}
		}
	}
}
