using NLua;
using DalbeDex.Core.Modules._Experemental.Args;

namespace DalbeDex.Core.Modules._Experemental.Caches.Args
{
	/// <summary>
	/// Pull and Push arguments. Progress, when set, gets the done part in whole percent (0..100)
	/// each time it changes.
	/// </summary>
	public class SPCacheOperationArgs : SPCallbackArgs
	{
		public LuaFunction Progress { get; set; }
	}
}
