/*
 * Fetches the list of locales from the "locales" endpoint with a GET request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalbeDex.Services.Dtos.Locales;

namespace DalbeDex.Core.Services.Adapters {
    // ---
    public class LocaleAdapter : AdapterBase {

        // ---
        public async Task<List<LocaleDto>> GetList() {
            return await Connection.GetList<LocaleDto>( "locales" );
        }

    }
}
