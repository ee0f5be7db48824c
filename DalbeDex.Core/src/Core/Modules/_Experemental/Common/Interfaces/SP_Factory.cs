/*
 * Each SPObject takes its handle from NewHandle in its constructor and stores itself in Objects
 * under that handle. Converter may return null; SPObject.FromLua then falls back to reflection,
 * and ToLua falls back to a wrapper. Event properties call RaiseEvent with the sender, the event
 * id and the handler, after queuing the Lua calls.
 */
using NLua;
using DalbeDex.Core.Modules._Experemental.Blocks;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Connections;
using DalbeDex.Core.Modules._Experemental.FS;
using DalbeDex.Core.Modules._Experemental.SP;
using DalbeDex.Core.Modules._Experemental.UI;
using System;

namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    /// <summary>
    /// Hands out handles, holds the objects, the converters and the modules the objects use.
    /// </summary>
    public interface SP_Factory : IDisposable
    {
        DalbeDex.Platforms.Platform Platform { get; }
        SP_Hash Objects { get; }
        SP_Type SPTypeType { get; }

        SPModule SPModule { get; }
        SPBlockModule SPBlockModule { get; }
        SPConnModule SPConnModule { get; }
        SPFSModule SPFSModule { get; }
        SPUIModule SPUIModule { get; }

        void Init(Lua lua);
        int NewHandle();
        SP_Converter Converter<T>();
        SP_Converter Converter(Type type);
        void RaiseEvent(SP_ObjectEventPropertyValue evnt, object args);

        event SPEventHandler OnEvent;
    }
}
