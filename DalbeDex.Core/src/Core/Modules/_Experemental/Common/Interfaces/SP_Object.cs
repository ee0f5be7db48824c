using System;

namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    /// <summary>
    /// An object a script reaches by its handle.
    /// </summary>
    public interface SP_Object : IDisposable
    {
        SP_ObjectProperty<int> Hndl { get; }
        SP_ObjectProperty<string> Name { get; }
        SP_ObjectProperty<SP_Type> Type { get; }
        SP_ObjectProperty<object> Tag { get; }
        SP_Factory Factory { get; }

        void Update(SP_PropertyList properties);
        void Destroy();
    }
}
