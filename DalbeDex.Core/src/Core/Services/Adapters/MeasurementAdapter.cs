/*
 * Fetches the measurement list from the "measurements" endpoint with a GET and returns the
 * deserialized items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalbeDex.Services.Dtos.Measurements;

namespace DalbeDex.Core.Services.Adapters {
    // ---
    public class MeasurementAdapter : AdapterBase {

        public async Task<List<MeasurementDto>> GetList() {
            return await Connection.GetList<MeasurementDto>( "measurements" );
        }
    }
}
