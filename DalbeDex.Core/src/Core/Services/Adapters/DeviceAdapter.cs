/*
 * Looks up devices and developers on the server through the shared connection and returns the
 * deserialized DTOs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using DalbeDex.Core.Services.Dtos.Objects.Developers;
using DalbeDex.Core.Services.Dtos.Objects.Devices;

namespace DalbeDex.Core.Services.Adapters {
    // ---
    public class DeviceAdapter : AdapterBase {

        // ---
        public async Task<List<DeviceShortDto>> SearchDevices( string query ) {
            // The query is appended to the path as is, and no random tail is added.
            return await Connection.GetList<DeviceShortDto>( "devices/search/" + query );
        }

        // ---
        public async Task<DeviceDto> GetDevice( string id ) {
            // RandomTail adds a "?rnd=" query value, so each call uses a different URL.
            return await Connection.GetItem<DeviceDto>( "devices/" + id + RandomTail() );
        }

        // ---
        public async Task<DeveloperDto> GetDeveloper( string id ) {
            return await Connection.GetItem<DeveloperDto>( "developers/" + id + RandomTail() );
        }
    }
}
