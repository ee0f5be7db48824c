/*
 * Argument object that carries one file object to an operation.
 */
using DalbeDex.Core.Modules._Experemental.Args;
using DalbeDex.Core.Modules._Experemental.FS.Objects;

namespace DalbeDex.Core.Modules._Experemental.FS.Args {
    public class SPFSFileArgs : SPArgs {
        public SPFSFile File { get; set; }
    }
}
