using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using System;

namespace DalbeDex.Core.Modules._Experemental.Common.Args
{
    public delegate void SPEventHandler(SPEventArgs args);

    /// <summary>
    /// An event an object raised: the object, the event id and the values passed with it.
    /// </summary>
    public class SPEventArgs : EventArgs
    {
        public SP_Object Sender { get; set; }
        public int Event { get; set; }
        public object Args { get; set; }
    }
}
