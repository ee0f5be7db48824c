/*
 * Pairs a path string with a value of any type for a JSON file operation.
 */
using DalbeDex.Core.Modules._Experemental.Args;

namespace DalbeDex.Core.Modules._Experemental.FS.Args {
    public class SPFSJsonArgs : SPArgs {
        public string Path { get; set; }
        public object Value { get; set; }
    }
}
