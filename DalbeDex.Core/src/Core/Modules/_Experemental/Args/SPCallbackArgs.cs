/*
 * Adds a Lua callback, which FromLua passes through unchanged.
 */
using NLua;

using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.Args
{
	public class SPCallbackArgs : SPArgs
	{
		public LuaFunction Callback { get; set; }
	}
}
