using System;
using System.Threading.Tasks;
using NLog;

using DalbeDex.Core.Services.Dtos.Statistics;

namespace DalbeDex.Core.Services {

    // ---
    public static partial class DataManager {

        /// <summary>
        /// Usage statistics. Each call queues an action and returns at once (callers are the UI
        /// and the Lua threads); the actions are posted one after another to "statistics".
        /// </summary>
        public static class Stat {
            static readonly Logger logger = LogManager.GetCurrentClassLogger();

            const string DEVICE_START    = "device_start";
            const string DEVICE_STOP     = "device_stop";
            const string DEVICE_ADD      = "device_add";
            const string DEVICE_REMOVE   = "device_remove";
            const string DEVICE_UPDATE   = "device_update";
            const string DEVICE_FIRMWARE = "device_firmware";
            const string FILE_OPEN       = "file_open";

            // Identifies this run of the application in every action it sends.
            static readonly string _iid  = Guid.NewGuid().ToString( "N" );
            static readonly object _sync = new object();
            static Task _queue           = Task.FromResult( 0 );

            // ---
            public static void DeviceStart( string deviceId, string luaId ) {
                Add( new ActionDto { Type = DEVICE_START, DeviceId = deviceId, LuaId = luaId } );
            }

            // ---
            public static void DeviceStop( string deviceId, string luaId ) {
                Add( new ActionDto { Type = DEVICE_STOP, DeviceId = deviceId, LuaId = luaId } );
            }

            // ---
            public static void DeviceAdd( string deviceId, string luaId ) {
                Add( new ActionDto { Type = DEVICE_ADD, DeviceId = deviceId, LuaId = luaId } );
            }

            // ---
            public static void DeviceRemove( string deviceId, string luaId ) {
                Add( new ActionDto { Type = DEVICE_REMOVE, DeviceId = deviceId, LuaId = luaId } );
            }

            // ---
            public static void DeviceUpdate( string deviceId, string luaId ) {
                Add( new ActionDto { Type = DEVICE_UPDATE, DeviceId = deviceId, LuaId = luaId } );
            }

            /// <summary>
            /// The key is the device's own value the firmware is requested with (its serial
            /// number).
            /// </summary>
            public static void DeviceFirmware( string deviceId, string luaId, string firmwareId, string key ) {
                Add( new ActionDto { Type = DEVICE_FIRMWARE, DeviceId = deviceId, LuaId = luaId, FirmwareId = firmwareId, FirmwareSn = key } );
            }

            // ---
            public static void FileOpen( string infoId, string deviceId ) {
                Add( new ActionDto { Type = FILE_OPEN, DeviceId = deviceId, FileId = infoId } );
            }

            /// <summary>
            /// Completes when every action queued so far has been sent (or has failed and been
            /// logged).
            /// </summary>
            public static Task Stop() {
                lock( _sync ) {
                    return _queue;
                }
            }

            // ---
            static void Add( ActionDto action ) {
                action.IID = _iid;
                action.Ts  = (long)( DateTime.UtcNow - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ) ).TotalMilliseconds;
                lock( _sync ) {
                    _queue = _queue.ContinueWith( task => Send( action ), TaskScheduler.Default ).Unwrap();
                }
            }

            // ---
            static async Task Send( ActionDto action ) {
                try {
                    await ServerConnection.Instance.Statistics.Send( action );
                }
                catch( Exception e ) {
                    logger.Error( e );
                }
            }
        }
    }
}
