/*
 * Base for server adapters; Connection must be set before any request or RandomTail call.
 */
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.Services.Adapters {
    // ---
    public class AdapterBase {

        // ---
        protected string RandomTail() {
            return Connection.RandomTail();
        }

        // ---
        public ServerConnection Connection { get; set; }
    }
}
