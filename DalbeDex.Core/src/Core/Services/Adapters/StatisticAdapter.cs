/*
 * Posts one statistics action as JSON to "statistics"; the OkDto reply is discarded, but a
 * non-success status still throws.
 */
using System.Threading.Tasks;
using DalbeDex.Core.Services.Dtos.Statistics;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.Services.Adapters {
    // ---
    public class StatisticAdapter : AdapterBase {

        // ---
        public async Task Send( ActionDto action ) {
            await Connection.PostItem<OkDto, ActionDto>( "statistics", action );
        }
    }
}
