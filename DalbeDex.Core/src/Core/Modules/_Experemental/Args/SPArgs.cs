/*
 * Base of argument classes that FromLua builds from a Lua table, property by property.
 */
using System;
namespace DalbeDex.Core.Modules._Experemental.Args
{
	public class SPArgs : EventArgs
	{
	}
}
