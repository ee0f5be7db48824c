/*
 * Exposes Lua-callable functions for talking to devices over serial or BLE ports: listing ports,
 * creating and configuring connections, defining numbered memory regions on them, syncing region
 * data with the device, reading and writing typed values, saving and loading buffers through files
 * or dialogs, and fetching firmware. ConnectionCreate and RegionAdd hand back integer handles from
 * the shared Handles table, and most other functions turn a handle back into its Device or Region
 * and delegate to it. A script therefore creates a connection first, then adds regions to it, and
 * only then uses the region handles for reads, writes and updates.
 */
namespace DalbeDex.Providers.Fennelin.Modules
{
    using Core.IO.Ports;
    using Core.IO.Ports.Ble;
    using Core.IO.Ports.Com;
    using Core.Luas;
    using Core.Services;
    using Core.Utils;
    using NLua;
    using Platforms;
    using Providers.Fennelin.Devices;
    using Reflection.Attributes;
    using System;
    using System.IO;
    using System.Linq;
    using Utils;

    [PlatformModule]
    public class FennelinModule : PlatformModule
    {
        /// <summary>
        /// SERIAL_PORT and BLE are the only type values ConnectionCreate accepts, and both lead to
        /// the same Device construction.
        /// </summary>
        [PlatformConst]
        public const int SERIAL_PORT = 1;

        [PlatformConst]
        public const int BLE = 2;

        /// <summary>
        /// ADDRESS_BITS_* values are what a script passes as the addressBits setting; they go to
        /// Device.AddressBits unchanged.
        /// </summary>
        [PlatformConst]
        public const int ADDRESS_BITS_8 = 1;

        [PlatformConst]
        public const int ADDRESS_BITS_16 = 2;

        [PlatformConst]
        public const int ADDRESS_BITS_32 = 3;

        /// <summary>
        /// REGION_* values are distinct powers of two (1, 2, 4); Write passes REGION_MODIFIED to
        /// Region.Write.
        /// </summary>
        [PlatformConst]
        public const int REGION_VALID = 1;

        [PlatformConst]
        public const int REGION_INVALID = 2;

        [PlatformConst]
        public const int REGION_MODIFIED = 4;

        /// <summary>
        /// The platform is only passed on to the base module.
        /// </summary>
        public FennelinModule(Platform platform)
            : base(platform)
        {

        }

        /// <summary>
        /// Parameterless form that chains to the main constructor with a null platform.
        /// </summary>
        public FennelinModule()
            : this(null)
        {

        }

        /// <summary>
        /// Builds one 1-based Lua list with all COM port names first and BLE port names after, plus
        /// a "length" key holding the total; with 2 COM ports and 1 BLE port, indices 1–2 are COM
        /// names, index 3 is the BLE name and length is 3.
        /// </summary>
        [PlatformFunction]
        public LuaTableWrapper ComportList()
        {
            var comList = ComPort.GetList();
            var bleList = BlePort.GetList();
            LuaTableWrapper res = new LuaTableWrapper();
            if (res != null)
            {
                res["length"] = comList.Length + bleList.Length;
                for (int i = 0; i < comList.Length; i++)
                {
                    res[i + 1] = comList[i].Name;
                }

                for (int i = 0; i < bleList.Length; i++)
                {
                    // Offsetting by comList.Length keeps the BLE names contiguous after the COM
                    // names instead of overwriting them.
                    res[comList.Length + i + 1] = bleList[i].Name;
                }
            }

            return res;
        }

        /// <summary>
        /// Returns a new Device handle, or 0 when type is neither SERIAL_PORT nor BLE, in which
        /// case nothing is created or registered.
        /// </summary>
        [PlatformFunction]
        public int ConnectionCreate(int type, LuaTableWrapper settings)
        {
            Device device = null;
            if (type == SERIAL_PORT || type == BLE)
            {
                device = new Device(this);
            }

            if (device != null)
            {
                // Each setting is applied only when the key is present; absent keys leave the
                // Device defaults, and an empty "port" string is ignored like a missing one.
                var stringValue = LuaWrapperHelper.GetString(settings, "port");
                if (!string.IsNullOrEmpty(stringValue))
                {
                    device.Name = stringValue;
                }

                var intValue = LuaWrapperHelper.GetInt32(settings, "baudRate");
                if (intValue != null)
                {
                    device.BaudRate = intValue.Value;
                }

                var boolValue = LuaWrapperHelper.GetBool(settings, "duplex");
                if (boolValue != null)
                {
                    device.Duplex = boolValue.Value;
                }

                intValue = LuaWrapperHelper.GetInt32(settings, "messageTimeout");
                if (intValue != null)
                {
                    device.MessageTimeout = intValue.Value;
                }

                intValue = LuaWrapperHelper.GetInt32(settings, "resendCount");
                if (intValue != null)
                {
                    device.ResendCount = intValue.Value;
                }

                intValue = LuaWrapperHelper.GetInt32(settings, "maxDataLength");
                if (intValue != null)
                {
                    device.MaxDataLength = intValue.Value;
                }

                intValue = LuaWrapperHelper.GetInt32(settings, "addressBits");
                if (intValue != null)
                {
                    device.AddressBits = intValue.Value;
                }

                // The handle comes from registering the configured device in Handles, so the
                // device is fully set up before the script can see the handle.
                return this.Handles.Add(device).Handle;
            }
            return 0;
        }

        /// <summary>
        /// Applies the same keys as ConnectionCreate to an existing device; keys left out of the
        /// table keep their current values, so a script can change just the baud rate, for example.
        /// Always returns 0.
        /// </summary>
        [PlatformFunction]
        public int ConnectionUpdate(int handle, LuaTableWrapper settings)
        {
            var device = this.Handles.Get<Device>(handle);

            var stringValue = LuaWrapperHelper.GetString(settings, "port");
            if (!string.IsNullOrEmpty(stringValue))
            {
                device.Name = stringValue;
            }

            var intValue = LuaWrapperHelper.GetInt32(settings, "baudRate");
            if (intValue != null)
            {
                device.BaudRate = intValue.Value;
            }

            var boolValue = LuaWrapperHelper.GetBool(settings, "duplex");
            if (boolValue != null)
            {
                device.Duplex = boolValue.Value;
            }

            intValue = LuaWrapperHelper.GetInt32(settings, "messageTimeout");
            if (intValue != null)
            {
                device.MessageTimeout = intValue.Value;
            }

            intValue = LuaWrapperHelper.GetInt32(settings, "resendCount");
            if (intValue != null)
            {
                device.ResendCount = intValue.Value;
            }

            intValue = LuaWrapperHelper.GetInt32(settings, "maxDataLength");
            if (intValue != null)
            {
                device.MaxDataLength = intValue.Value;
            }

            intValue = LuaWrapperHelper.GetInt32(settings, "addressBits");
            if (intValue != null)
            {
                device.AddressBits = intValue.Value;
            }

            return 0;
        }

        /// <summary>
        /// Closes the device found by handle and returns 0.
        /// </summary>
        [PlatformFunction]
        public int ConnectionClose(int handle)
        {
            var device = this.Handles.Get<Device>(handle);
            device.Close();
            return 0;
        }

        /// <summary>
        /// Replaces the device's set of logged regions: the list is cleared first, so passing nil
        /// turns protocol logging off entirely.
        /// </summary>
        [PlatformFunction]
        public void LogProtocol(int handle, LuaTableWrapper regions)
        {
            var phisycal = this.Handles.Get<Device>(handle);
            phisycal.LogProtocolRegions.Clear();
            if (regions != null)
            {
                // Only the table's values are used, each taken as a region handle; keys are
                // ignored and values that do not convert to an integer are skipped.
                foreach (var key in regions.Keys)
                {
                    var regionHandle = LuaHelper.GetInt32(regions[key]);
                    if (regionHandle != null)
                    {
                        var region = this.Handles.Get<Region>(regionHandle.Value);
                        // The stored value is the region's number, not its handle.
                        phisycal.LogProtocolRegions.Add(region.Number);
                    }
                }
            }
        }

        /// <summary>
        /// Argument meaning depends on how many trailing arguments the script passes, and the
        /// callback is always the last one.
        /// </summary>
        [PlatformFunction]
        public void BufferUpdate(int handle, params object[] args)
        {
            var region = this.Handles.Get<Region>(handle);

            int? start = null;
            int? length = null;
            int? duration = null;
            LuaFunction call = null;

            // 1 arg: callback; 2 args: duration, callback; 3 args: start, length, callback; 4
            // args: start, length, duration, callback. For example BufferUpdate(h, 0, 16, f) gives
            // start 0, length 16, no duration. Any other count leaves everything null, and a last
            // argument that is not a Lua function leaves call null.
            switch (args.Length)
            {
                case 1:
                    call = args[0] as LuaFunction;
                    break;
                case 2:
                    duration = LuaHelper.GetInt32(args[0]);
                    call = args[1] as LuaFunction;
                    break;
                case 3:
                    start = LuaHelper.GetInt32(args[0]);
                    length = LuaHelper.GetInt32(args[1]);
                    call = args[2] as LuaFunction;
                    break;
                case 4:
                    start = LuaHelper.GetInt32(args[0]);
                    length = LuaHelper.GetInt32(args[1]);
                    duration = LuaHelper.GetInt32(args[2]);
                    call = args[3] as LuaFunction;
                    break;
            }

            region.BufferUpdate(start, length, duration, call);
        }

        /// <summary>
        /// Same argument layout as BufferUpdate, but delegates to Region.DeviceUpdate instead.
        /// </summary>
        [PlatformFunction]
        public void DeviceUpdate(int handle, params object[] args)
        {
            var region = this.Handles.Get<Region>(handle);

            int? start = null;
            int? length = null;
            int? duration = null;
            LuaFunction call = null;

            switch (args.Length)
            {
                case 1:
                    call = args[0] as LuaFunction;
                    break;
                case 2:
                    duration = LuaHelper.GetInt32(args[0]);
                    call = args[1] as LuaFunction;
                    break;
                case 3:
                    start = LuaHelper.GetInt32(args[0]);
                    length = LuaHelper.GetInt32(args[1]);
                    call = args[2] as LuaFunction;
                    break;
                case 4:
                    start = LuaHelper.GetInt32(args[0]);
                    length = LuaHelper.GetInt32(args[1]);
                    duration = LuaHelper.GetInt32(args[2]);
                    call = args[3] as LuaFunction;
                    break;
            }

            region.DeviceUpdate(start, length, duration, call);
        }

        /// <summary>
        /// "number", "offset" and "length" are required: reading .Value on a missing one throws
        /// InvalidOperationException before any region is made.
        /// </summary>
        [PlatformFunction]
        public int RegionAdd(int handle, LuaTableWrapper settings)
        {
            var device = this.Handles.Get<Device>(handle);

            var intValue = LuaWrapperHelper.GetInt32(settings, "number");
            var number = intValue.Value;

            intValue = LuaWrapperHelper.GetInt32(settings, "offset");
            var offset = intValue.Value;

            intValue = LuaWrapperHelper.GetInt32(settings, "length");

            // The byte-order tables are converted to arrays of 2 and 4 bytes, matching 16-bit and
            // 32-bit values.
            var region = new Region(device, number, offset, intValue.Value,
                LuaWrapperHelper.GetTable(settings, "byteOrder16").ToByteArray(2),
                LuaWrapperHelper.GetTable(settings, "byteOrder32").ToByteArray(4));

            // The region is attached to its device before it gets a handle, so the device already
            // knows the region when the script first uses it.
            device.AddRegion(region);
            return this.Handles.Add(region).Handle;
        }

        /// <summary>
        /// Detaches the region from its owning device and then drops its handle, returning 0; the
        /// handle is not usable afterwards.
        /// </summary>
        [PlatformFunction]
        public int RegionRemove(int handle)
        {
            var region = this.Handles.Get<Region>(handle);
            region.Owmer.RemoveRegion(region);
            this.Handles.Remove<Region>(handle);
            return 0;
        }

        /// <summary>
        /// Returns whatever Region.GetState reports for the byte range start..start+length.
        /// </summary>
        [PlatformFunction]
        public int RegionState(int handle, int start, int length)
        {
            var region = this.Handles.Get<Region>(handle);
            return region.GetState(start, length);
        }

        /// <summary>
        /// Saves the device buffer to the given path, optionally limited to the regions listed;
        /// passes true as the second argument, while the dialog variant passes false.
        /// </summary>
        [PlatformFunction]
        public int BufferSave(int handle, string path, LuaTableWrapper regions = null)
        {
            var physical = this.Handles.Get<Device>(handle);
            return physical.BufferSave(path, true, regions);
        }

        /// <summary>
        /// settings may be a table with "regions" and "filter" keys or just the regions table
        /// itself; when neither key is found the whole table is treated as the regions list.
        /// </summary>
        [PlatformFunction]
        public int BufferSaveDialog(int handle, LuaTableWrapper settings = null)
        {
            LuaTableWrapper regions = settings != null ? LuaWrapperHelper.GetTable(settings, "regions") : null;
            string filter = settings != null ? LuaWrapperHelper.GetString(settings, "filter") : null;
            if (regions == null && filter == null)
                regions = settings;

            var physical = this.Handles.Get<Device>(handle);
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = filter;
            // ShowDialog returns a nullable bool, and comparing with true treats both cancel and
            // null as not saving, which returns 0.
            if (dialog.ShowDialog() == true)
            {
                return physical.BufferSave(dialog.FileName, false, regions);
            }
            return 0;
        }

        /// <summary>
        /// Loads a file into the device buffer; region, when given, is passed through to
        /// Device.BufferLoad.
        /// </summary>
        [PlatformFunction]
        public int BufferLoad(int handle, string path, int? region = null)
        {
            var physical = this.Handles.Get<Device>(handle);
            return physical.BufferLoad(path, true, region);
        }

        /// <summary>
        /// settings is either a table with "filter" and "region" keys, a plain value converted to a
        /// region number, or nil for no filter and no region.
        /// </summary>
        [PlatformFunction]
        public int BufferLoadDialog(int handle, object settings)
        {
            string filter = null;
            int? region = null;

            if (settings is LuaTableWrapper)
            {
                filter = LuaWrapperHelper.GetString((LuaTableWrapper)settings, "filter");
                region = LuaWrapperHelper.GetInt32((LuaTableWrapper)settings, "region");
            }
            else if (settings != null)
            {
                region = LuaHelper.GetInt32(settings);
            }

            var physical = this.Handles.Get<Device>(handle);
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = filter;
            // A cancelled dialog returns 0 without touching the buffer.
            if (dialog.ShowDialog() == true)
            {
                return physical.BufferLoad(dialog.FileName, false, region);
            }
            return 0;
        }

        /// <summary>
        /// Returns the bytes of region.Read(start, length) as a 1-based Lua list of exactly length
        /// entries.
        /// </summary>
        [PlatformFunction]
        public LuaTableWrapper Read(int handle, int start, int length)
        {
            var region = this.Handles.Get<Region>(handle);
            LuaTableWrapper res = new LuaTableWrapper();
            if (res != null)
            {
                var buffer = region.Read(start, length);
                for (int i = 0; i < length; i++)
                {
                    res[i + 1] = buffer[i];
                }
            }
            return res;
        }

        [PlatformFunction]
        public string ReadASCII(int handle, int start, int length)
        {
            var region = this.Handles.Get<Region>(handle);
            return region.ReadASCII(start, length);
        }

        [PlatformFunction]
        public byte ReadInt8(int handle, int start)
        {
            var region = this.Handles.Get<Region>(handle);
            return region.ReadInt8(start);
        }

        [PlatformFunction]
        public short ReadInt16(int handle, int start)
        {
            var region = this.Handles.Get<Region>(handle);
            return region.ReadInt16(start);
        }

        [PlatformFunction]
        public ushort ReadUInt16(int handle, int start)
        {
            var region = this.Handles.Get<Region>(handle);
            return region.ReadUInt16(start);
        }

        [PlatformFunction]
        public int ReadInt32(int handle, int start)
        {
            var region = this.Handles.Get<Region>(handle);
            return region.ReadInt32(start);
        }

        [PlatformFunction]
        public uint ReadUInt32(int handle, int start)
        {
            var region = this.Handles.Get<Region>(handle);
            return region.ReadUInt32(start);
        }

        [PlatformFunction]
        public double ReadIQ22(int handle, int start)
        {
            var region = this.Handles.Get<Region>(handle);
            return region.ReadIQ22(start);
        }

        [PlatformFunction]
        public double ReadSprc_t(int handle, int start)
        {
            var region = this.Handles.Get<Region>(handle);
            return region.ReadSprc_t(start);
        }

        [PlatformFunction]
        public double ReadSmeas_t(int handle, int start)
        {
            var region = this.Handles.Get<Region>(handle);
            return region.ReadSmeas_t(start);
        }

        /// <summary>
        /// The Lua table is converted to exactly length bytes, and the written range is marked with
        /// REGION_MODIFIED.
        /// </summary>
        [PlatformFunction]
        public void Write(int handle, int start, int length, LuaTableWrapper buffer)
        {
            var region = this.Handles.Get<Region>(handle);
            region.Write(buffer.ToByteArray(length), start, length, REGION_MODIFIED);
        }

        [PlatformFunction]
        public void WriteASCII(int handle, int start, string value, int length)
        {
            var region = this.Handles.Get<Region>(handle);
            region.WriteASCII(start, value, length);
        }

        [PlatformFunction]
        public void WriteInt8(int handle, int start, byte value)
        {
            var region = this.Handles.Get<Region>(handle);
            region.WriteInt8(start, value);
        }

        [PlatformFunction]
        public void WriteInt16(int handle, int start, short value)
        {
            var region = this.Handles.Get<Region>(handle);
            region.WriteInt16(start, value);
        }

        /// <summary>
        /// The value arrives as a double and the cast to ushort drops any fraction, so 12.7 is
        /// written as 12.
        /// </summary>
        [PlatformFunction]
        public void WriteUInt16(int handle, int start, double value)
        {
            var region = this.Handles.Get<Region>(handle);
            region.WriteUInt16(start, (ushort)value);
        }

        [PlatformFunction]
        public void WriteInt32(int handle, int start, int value)
        {
            var region = this.Handles.Get<Region>(handle);
            region.WriteInt32(start, value);
        }

        [PlatformFunction]
        public void WriteUInt32(int handle, int start, uint value)
        {
            var region = this.Handles.Get<Region>(handle);
            region.WriteUInt32(start, value);
        }

        [PlatformFunction]
        public void WriteIQ22(int handle, int start, double value)
        {
            var region = this.Handles.Get<Region>(handle);
            region.WriteIQ22(start, value);
        }

        [PlatformFunction]
        public void WriteSprc_t(int handle, int start, double value)
        {
            var region = this.Handles.Get<Region>(handle);
            region.WriteSprc_t(start, value);
        }

        [PlatformFunction]
        public void WriteSmeas_t(int handle, int start, double value)
        {
            var region = this.Handles.Get<Region>(handle);
            region.WriteSmeas_t(start, value);
        }

        /// <summary>
        /// Loads firmware onto the device, downloading the file first when it is not already at the
        /// local firmware path. The callback, if any, is handed to Platform.AddFunction with no
        /// argument on success or with the exception text when the download fails.
        /// </summary>
        [PlatformFunction]
        public void FirmwareLoad(int handle, string id, int region, string key = null, LuaFunction callback = null)
        {
            var device = this.Handles.Get<Device>(handle);

            // The statistics call is made before the file check, so it happens for both the local
            // and the download path.
            DataManager.Stat.DeviceFirmware(this.Platform.Context.ID, this.Platform.Context.Lua?.ID, id, key);

            var path = this.Platform.Context.Folder.GetFirmwarePath(id, key);
            if (File.Exists(path))
            {
                device.FirmwareLoad(id, region, key);
                if (callback != null)
                    this.Platform.AddFunction(callback);
            }
            else
            {
                // The continuation unwraps the task's AggregateException to its inner exception
                // when there is one; on failure the firmware is not loaded and only the callback
                // is notified.
                Action<System.Threading.Tasks.Task> action = (System.Threading.Tasks.Task res) =>
                {
                    Exception exception = res.Exception?.InnerException ?? res.Exception;
                    if (exception != null)
                    {
                        if (callback != null)
                            this.Platform.AddFunction(callback, exception.ToString());
                    }
                    else
                    {
                        device.FirmwareLoad(id, region, key);
                        if (callback != null)
                            this.Platform.AddFunction(callback);
                    }
                };
                // The request uses the literal key "empty" when no key was given, while the local
                // path was still built from the original key.
                if (key.IsNullOrEmpty())
                {
                    Core.Services.ServerConnection.Instance.GetFile(path, "firmwares", id, "empty").ContinueWith(action);
                }
                else
                {
                    Core.Services.ServerConnection.Instance.GetFile(path, "firmwares", id, key).ContinueWith(action);
                }
            }
        }

        /// <summary>
        /// Returns nil when the user's device record, its firmware types, the chosen type or its
        /// firmware list is missing.
        /// </summary>
        [PlatformFunction]
        public LuaTableWrapper FirmwareList(string device_name = null)
        {
            var device = Core.FennelinApplication.Current.Context.User.Data.FindDevice(this.Platform.Context.ID);
            if (device == null || device.FirmwareTypes == null)
                return null;

            // Without a name, the first firmware type whose CryptType is not "download" is picked;
            // with a name, the first type with that exact name.
            var firmwareType = device_name.IsNullOrEmpty() ? device.FirmwareTypes.FirstOrDefault(t => t.CryptType != "download") : device.FirmwareTypes.FirstOrDefault(t => t.Name == device_name);
            if (firmwareType == null || firmwareType.Firmwares == null)
                return null;

            // count advances only for firmwares that have a File, so the list stays contiguous:
            // with three firmwares where the middle one has no File, entries go to indices 1 and 2
            // and length is 2.
            int count = 0;
            var res = new LuaTableWrapper();
            if (res != null)
            {
                firmwareType.Firmwares.Where(fw => fw.File != null)
                    .ToArray().ForEach(fw =>
                    {
                        var fwLua = new LuaTableWrapper();
                        if (fwLua != null)
                        {
                            // Each entry holds the file ID, version number, description and the
                            // name of the chosen firmware type.
                            fwLua["id"] = fw.File.ID;
                            fwLua["version"] = fw.Number;
                            fwLua["description"] = fw.Description;
                            fwLua["type"] = firmwareType.Name;

                            res[++count] = fwLua;
                        }
                    });

                res["length"] = count;
            }

            return res;
        }
    }
}
