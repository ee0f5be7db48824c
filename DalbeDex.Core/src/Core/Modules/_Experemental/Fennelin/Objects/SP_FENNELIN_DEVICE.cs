/*
 * Wraps an inner connection so that connecting, disconnecting and searching are all delegated to
 * the object held in the Connection property, which throws a wrong-properties error when that
 * property is unset. Search adds a probing step: every port the inner UART search reports is
 * opened on a temporary UART with the inner connection's settings. The configured validator region
 * is read from it and handed to a script callback, and only ports the callback accepts are
 * returned, sorted by port. Direct synchronous reads and writes are rejected, so region objects do
 * their I/O by queuing packet tasks on Connection themselves, sized by PacketSize and addressed
 * per AddressType.
 */
namespace DalbeDex.Core.Modules._Experemental.Fennelin.Objects
{
    using NLog;
    using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
    using DalbeDex.Core.Modules._Experemental.Connections.Objects;
    using DalbeDex.Core.Modules._Experemental.Errors;
    using DalbeDex.Core.Utils;
    using DalbeDex.Threading;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class SP_FENNELIN_DEVICE : SPConn
    {
        #region Private Fields

        private const int DEFAULT_ADDRESS_TYPE = SPFennelinModule.ADDRESS_TYPE_BYTE;
        // A packet carries its length in one byte, so a segment must stay under 256 bytes.
        private const int DEFAULT_PACKET_SIZE = 128;
        /// <summary>
        /// PacketSize is the value region objects use as their maximum segment size; AddressType
        /// decides how a region turns byte offsets into device addresses.
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly SP_ObjectProperty<SPConn> _connection;
        private readonly SP_ObjectProperty<int> _packetSize;
        private readonly SP_ObjectProperty<int> _addressType;
        private readonly SP_ObjectProperty<SPFennelinDeviceValidator> _validator;

        #endregion

        public SP_FENNELIN_DEVICE(SP_Factory factory) : base(factory)
        {
            _connection = RegisterProperty<SPConn>("Connection", null);
            _validator = RegisterProperty<SPFennelinDeviceValidator>("Validator", null);
            _addressType = RegisterProperty<int>("AddressType", DEFAULT_ADDRESS_TYPE);
            _packetSize = RegisterProperty<int>("PacketSize", DEFAULT_PACKET_SIZE);
        }

        protected override void ConnectInternal(SP_PropertyList info)
        {
            if (_connection.Value == null)
                throw SPErrModule.WrongProps("connection not set");
            _connection.Value.Connect(info);
        }

        protected override void DisconnectInternal()
        {
            if (_connection.Value == null)
                throw SPErrModule.WrongProps("connection not set");
            _connection.Value.Disconnect();
        }

        protected override void SearchInternal(Action<SPConnInfo[]> callback)
        {
            if (_connection.Value == null)
                throw SPErrModule.WrongProps("connection not set");
            // The inner connection must be an SP_CONN_UART reporting SPUartInfo entries, because
            // both are cast below; a null or empty result is passed on as null rather than an
            // empty array.
            _connection.Value.Search(infos =>
                {
                    if(infos == null || infos.Length == 0)
                    {
                        callback(null);
                        return;
                    }

                    var tasks = new Task<SPConnInfo>[infos.Length];

                    for (int i = 0; i < infos.Length; i++)
                    {
                        // Locals declared inside the loop give each task closure its own info and
                        // baud rate.
                        var info = (SPUartInfo)infos[i];
                        var baudRate = ((SP_CONN_UART)_connection.Value).BaudRate.Value;

                        tasks[i] = Task.Run(() => ValidateConnection(info, baudRate));
                    }
                    
                    // Blocks the search callback until every probe ends; ValidateConnection
                    // catches its own exceptions and returns null, so failed ports drop out
                    // instead of faulting WaitAll.
                    Task.WaitAll(tasks);

                    var result = new List<SPConnInfo>();

                    for (int i = 0; i < infos.Length; i++)
                        if (tasks[i].Result != null)
                            result.Add(tasks[i].Result);

                    // Survivors are ordered by port name, for example COM3 before COM5, whatever
                    // order the probes finished in.
                    callback(result.OrderBy(d => ((SPUartInfo) d).Port).ToArray());
                });
        }

        /// <summary>
        /// Looks up the platform's device in the current user's data and maps its firmware entries
        /// to SPFirmwareInfo. Returns null when there is no device, no firmware types, no matching
        /// type or no firmware list.
        /// </summary>
        public SPFirmwareInfo[] GetFirmwares(Fennelin.Args.SPDeviceNameArgs args)
        {
            var device = FennelinApplication.Current.Context.User.Data.FindDevice(Factory.Platform.Context.ID);
            if (device == null || device.FirmwareTypes == null)
                return null;
            // Without a name, the first type whose CryptType is not "download" is chosen; with a
            // name, only an exact match counts.
            var type = args == null || StringExtension.IsNullOrEmpty(args.Name) ? device.FirmwareTypes.FirstOrDefault(t => t.CryptType != "download") : device.FirmwareTypes.FirstOrDefault(t => t.Name == args.Name);
            // Entries without a File are skipped, since the id and timestamp come from it.
            return type?.Firmwares == null ? null : type.Firmwares.Where(fw => fw.File != null).Select(fw => new SPFirmwareInfo {
                Id = fw.File.ID, 
                Version = fw.Number, 
                Description = fw.Description, 
                Type = type.Name, 
                Ts = GetTimestamp(fw.File.Ts)
            }).ToArray();
        }
        /// <summary>
        /// Treats ts as milliseconds since the Unix epoch in UTC and formats it in local time, so 0
        /// becomes "01.01.1970 00:00" on a UTC machine.
        /// </summary>
        private static string GetTimestamp(long ts) {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ts).ToLocalTime().ToString("dd.MM.yyyy HH:mm");
        }
        private static long GetCurrentTimestamp() {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        /// <summary>
        /// Returns info when the port opens and, if a validator callback is set, that callback
        /// answers true; null means reject. A missing validator callback accepts any port that
        /// opens.
        /// </summary>
        private SPConnInfo ValidateConnection(SPUartInfo info, int baudRate)
        {
            SP_CONN_UART uart = null;
            Blocks.Objects.SP_BLOCK_MEM block = null;
            try{
                
                uart = Factory.SPConnModule.SPConnUartType.Create();
                uart.Port.Value = info.Port;
                uart.BaudRate.Value = baudRate;
                uart.OneWire.Value = ((SP_CONN_UART) _connection.Value).OneWire.Value;
                uart.WriteTimeout.Value = _connection.Value.WriteTimeout.Value;
                uart.ReadTimeout.Value = _connection.Value.ReadTimeout.Value;
                // The probe UART copies one-wire mode and timeouts from the inner connection, so
                // the cast requires that connection to be an SP_CONN_UART.
                uart.Connect(null);

                var validator = _validator.Value; 
                if(validator?.Callback != null){
                    var packet = SPFennelinPacket.Read(validator.Region, validator.Offset, validator.Size);
                    var task = new SPStreamTaskFennelin(uart, packet, null);

                    block = Factory.SPBlockModule.SPBlockMemType.Create();
                    block.Size.Value = validator.Size;

                    // Runs the read packet synchronously on the probe UART, then copies the
                    // returned bytes to the start of a memory block of validator.Size bytes whose
                    // handle the script callback receives.
                    task.Run();
                    block.Write(0, task.Args.Data, null);

                    var threadQuery = Factory.Platform.AddFunctionConvert(validator.Callback, null, () => new object[] {
                        block.Hndl.Value
                    });
                    if(threadQuery == null)
                        return null;
                    // The first wait yields the script call's task, and the second waits for its
                    // result; anything other than a boolean true rejects the port.
                    var result = threadQuery.Wait();
                    result.Wait();
                    if(!(result.Result is bool))
                        return null;
                    if(!(bool)result.Result)
                        return null;
                }
                return info;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return null;
            }
            finally
            {
                // The probe UART and block are destroyed on every path, including accepted ports
                // and exceptions.
                if(uart != null)
                    uart.Destroy();
                if(block != null)
                    block.Destroy();
            }
        }

        protected override int ReadSync(byte[] buffer, int offset, int size)
        {
            throw SPErrModule.NotSupported("");
        }

        protected override int WriteSync(byte[] buffer, int offset, int size)
        {
            throw SPErrModule.NotSupported("");
        }

        #region Properties

        public SP_ObjectProperty<SPConn> Connection { get { return _connection; } }
        public SP_ObjectProperty<SPFennelinDeviceValidator> Validator { get { return _validator; } }
        public SP_ObjectProperty<int> AddressType { get { return _addressType; } }
        public SP_ObjectProperty<int> PacketSize { get { return _packetSize; } }

        #endregion
    }
}
