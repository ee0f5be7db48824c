/*
 * Carries the text for a single write operation.
 */
using DalbeDex.Core.Modules._Experemental.Args;

namespace DalbeDex.Core.Modules._Experemental.FS.Args {
    public class SPFSTextWriteArgs : SPArgs {
        public string Value { get; set; }
    }
}
