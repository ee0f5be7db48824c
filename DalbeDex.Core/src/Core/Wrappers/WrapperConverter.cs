using System;
using NLua;
using DalbeDex.Platforms;

namespace DalbeDex.Core.Wrappers
{
	/// <summary>
	/// Turns a data object into a Lua table keyed by its property names, and an array into a
	/// 1-based table. Strings, numbers, bools and Lua values pass as they are; null stays nil.
	/// </summary>
	public static class WrapperConverter
	{
		public static object ToLua(Platform platform, object value)
		{
			if (value == null || value is IConvertible || value is LuaBase)
			{
				return value;
			}

			var table = platform.NewTable();
			if (value is Array array)
			{
				for (int i = 0; i < array.Length; i++)
				{
					table[i + 1] = ToLua(platform, array.GetValue(i));
				}
				return table;
			}

			foreach (var property in value.GetType().GetProperties())
			{
				if (property.CanRead && property.GetIndexParameters().Length == 0)
				{
					table[property.Name] = ToLua(platform, property.GetValue(value));
				}
			}
			return table;
		}
	}
}
