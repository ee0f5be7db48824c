/*
 * Argument objects carrying a firmware type name, or a firmware id and key plus a callback, into
 * the Fennelin device and region calls.
 */
namespace DalbeDex.Core.Modules._Experemental.Fennelin.Args
{
    using DalbeDex.Core.Modules._Experemental.Args;

    public class SPDeviceNameArgs : SPArgs
    {
        public string Name { get; set; }
    }
    public class SPLoadFirmwareArgs : SPCallbackArgs
    {
        public string Id { get; set; }
        public string Key { get; set; }
    }
}
