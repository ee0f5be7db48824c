/*
 * Presents one numbered memory region of a Fennelin device as a cached block. The cache's pull and
 * push requests become read and write packets queued on the device's connection. Each segment's
 * byte offset is converted to a device address through the device's address width and added to
 * StartAddress. Firmware loading fetches an S-record file, first by local path and otherwise from
 * the server. It then decodes the file to raw bytes and writes them to the region from offset 0.
 */
namespace DalbeDex.Core.Modules._Experemental.Fennelin.Objects
{
    using Args;
    using NLog;
    using NLua;
    using DalbeDex.Core.Modules._Experemental.Blocks.Objects;
    using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
    using DalbeDex.Core.Modules._Experemental.Fennelin.Args;
    using DalbeDex.Core.Services;
    using DalbeDex.Core.Utils;
    using static DalbeDex.Core.Services.DataManager;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class SP_FENNELIN_REGION : SPBlockCache
    {
        #region Private Fields

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly SP_ObjectProperty<SP_FENNELIN_DEVICE> _device;
        private readonly SP_ObjectProperty<byte> _number;

        #endregion

        public SP_FENNELIN_REGION(SP_Factory factory) : base(factory)
        {
            _device = RegisterProperty<SP_FENNELIN_DEVICE>("Device", null);
            _number = RegisterProperty<byte>("Number", 0);
            StartAddress = RegisterProperty<int>("StartAddress", 0);
        }

        /// <summary>
        /// The device property must be set before the cache pulls, because it is dereferenced with
        /// no null check.
        /// </summary>
        protected override void PullInternal(SPSegment segment, Action<Exception> callback)
        {
            var device = _device.Value;
            var connection = device.Connection.Value;

            var size = 1;

            // The divisor turns byte offsets into word addresses; an unrecognised address type
            // keeps the byte divisor of 1.
            switch(device.AddressType.Value) {
                case SPFennelinModule.ADDRESS_TYPE_BYTE: size = 1; break;
                case SPFennelinModule.ADDRESS_TYPE_WORD: size = 2; break;
                case SPFennelinModule.ADDRESS_TYPE_DWORD: size = 4; break;
            }

            // With word addressing, StartAddress 0x100 and segment offset 256, the packet reads
            // address 0x100 + 256 / 2 = 0x180. The cast to byte relies on MaxSize keeping segments
            // below 256 bytes.
            var packet = SPFennelinPacket.Read(_number.Value, StartAddress.Value + segment.Offset / size, (byte)segment.Size);
            var task = new SPStreamTaskFennelin(connection, packet, (error => {

                if (error != null) {
                    callback(error);
                    return;
                }

                try {

                    // The packet's Data is filled only once the queued task completes, so it is
                    // copied into the cache here in the completion callback rather than after
                    // AddTask.
                    WriteInternal(segment, packet.Data);
                    callback(null);
                }
                catch (Exception e) {

                    logger.Error(e);
                    callback(e);
                }
            }));

            // AddTask only queues the packet, so the completion callback runs after PullInternal
            // has returned.
            connection.AddTask(task);
        }

        protected override void PushInternal(SPSegment segment, Action<Exception> callback)
        {
            var device = _device.Value;
            var connection = device.Connection.Value;

            var size = 1;

            switch(device.AddressType.Value) {
                case SPFennelinModule.ADDRESS_TYPE_BYTE: size = 1; break;
                case SPFennelinModule.ADDRESS_TYPE_WORD: size = 2; break;
                case SPFennelinModule.ADDRESS_TYPE_DWORD: size = 4; break;
            }

            // The cached bytes for the segment are taken now, before queuing, so the write packet
            // carries the data as it stood at push time.
            var data = ReadInternal(segment);
            var packet = SPFennelinPacket.Write(_number.Value, StartAddress.Value + segment.Offset / size, data);
            var task = new SPStreamTaskFennelin(connection, packet, (error => {

                if (error != null) {
                    callback(error);
                    return;
                }

                try {
                    callback(null);
                }
                catch (Exception e) {

                    logger.Error(e);
                    callback(e);
                }
            }));

            connection.AddTask(task);
        }

        /// <summary>
        /// Records a firmware statistic, then loads the firmware from the local firmware folder if
        /// the file is already there. Otherwise it first downloads the file to that same path. The
        /// script callback is posted with 0 on success or with the error text on a failed download.
        /// </summary>
        public void LoadFirmware(SPLoadFirmwareArgs args) {

            Stat.DeviceFirmware(Factory.Platform.Context.ID, Factory.Platform.Context.Lua?.ID, args.Id, args.Key); 

            var callback = args.Callback;
            var path = Factory.Platform.Context.Folder.GetFirmwarePath(args.Id, args.Key);
            
            if(File.Exists(path)) {
                LoadFirmware(args.Id, args.Key);
                
                if(callback != null)
                   Factory.Platform.AddFunction(callback, 0);
            }
            else {
                var continuation = new System.Action<System.Threading.Tasks.Task>(res => {
                    // A faulted task wraps its error in an AggregateException, so the inner
                    // exception is preferred for logging and reporting.
                    var e = res.Exception?.InnerException ?? res.Exception;
                    if(e == null) {
                        LoadFirmware(args.Id, args.Key);
                        if(callback != null)
                            Factory.Platform.AddFunction(callback, 0);
                    }
                    else {
                        logger.Error(e); 
                        if(callback != null)
                            Factory.Platform.AddFunction(callback, e.ToString());
                    }
                });

                // A null or empty key downloads from the "empty" path segment, while the local
                // file path is still built from the original key.
                if(StringExtension.IsNullOrEmpty(args.Key)) {
                    ServerConnection.Instance.GetFile(path, new [] {
                        "firmwares", 
                        args.Id, 
                        "empty"
                    }).ContinueWith(continuation);
                }
                else {
                    ServerConnection.Instance.GetFile(path, new [] {
                        "firmwares", 
                        args.Id, 
                        args.Key
                    }).ContinueWith(continuation);
                }
            }
        }
        /// <summary>
        /// Reads the firmware file, decodes it and writes the whole image into this region starting
        /// at offset 0.
        /// </summary>
        private void LoadFirmware(string id, string key = null) {
            var content = Factory.Platform.IO.FileRead(Factory.Platform.Context.Folder.GetFirmwarePath(id, key));
            var buffer = SRecToBuffer(content);
            Write(0, buffer, null);
        }

        #region SRec

        /// <summary>
        /// Concatenates the data bytes of every S1, S2 and S3 record in line order; other record
        /// types and empty lines are skipped.
        /// </summary>
        private static byte[] SRecToBuffer(string content) {

            var list = new List<byte>();
            var lines = content.Split('\n');

            foreach (var hex in lines) {

                if (string.IsNullOrEmpty(hex))
                    continue;

                int length;

                switch (hex.Substring(0, 2)) {
                    case "S3":
                        // The count byte covers the address, data and checksum, so data length is
                        // count minus address bytes minus one. S1 has a two-byte address: "S113"
                        // gives 0x13 = 19, and (19 - 3) * 2 = 32 hex chars, or 16 bytes from index
                        // 8. The trailing checksum and any '\r' left by splitting on '\n' fall
                        // outside the substring.
                        length = int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                        int.Parse(hex.Substring(6, 6), System.Globalization.NumberStyles.HexNumber);
                        list.AddRange(StringToByteArray(hex.Substring(12, (length - 5) * 2)));
                        break;
                    case "S2":
                        length = int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                        int.Parse(hex.Substring(4, 6), System.Globalization.NumberStyles.HexNumber);
                        list.AddRange(StringToByteArray(hex.Substring(10, (length - 4) * 2)));
                        break;
                    case "S1":
                        length = int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                        int.Parse(hex.Substring(4, 4), System.Globalization.NumberStyles.HexNumber);
                        list.AddRange(StringToByteArray(hex.Substring(8, (length - 3) * 2)));
                        break;
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Converts each pair of hex characters to one byte, so "0A1F" gives {0x0A, 0x1F}; an
        /// odd-length string makes the last Substring throw.
        /// </summary>
        private static byte[] StringToByteArray(String hex) {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }
        #endregion

        #region Properties

        public SP_ObjectProperty<SP_FENNELIN_DEVICE> Device { get { return _device; } }
        public SP_ObjectProperty<byte> Number { get { return _number; } }
        public SP_ObjectProperty<int> StartAddress { get; }
        /// <summary>
        /// Caps segment size at the device's PacketSize when a device is set, falling back to the
        /// base limit otherwise.
        /// </summary>
        protected override int MaxSize => _device.Value != null ? _device.Value.PacketSize.Value : base.MaxSize;

        #endregion
    }
}
