using System;
using System.Collections.Generic;

namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    /// <summary>
    /// Objects by handle; setting null removes and disposes the object.
    /// </summary>
    public interface SP_Hash
    {
        SP_Object this[int hndl] { get; set; }

        TObj GetType<TObj>() where TObj : class, SP_Type;
        IEnumerable<SP_Type> GetTypes();
        IEnumerable<TObj> Get<TObj>() where TObj : class, SP_Object;

        void OnChanged(EventArgs args);
        event EventHandler Changed;
    }
}
