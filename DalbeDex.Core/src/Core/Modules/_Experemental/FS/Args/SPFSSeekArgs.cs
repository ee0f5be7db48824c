/*
 * Both fields are nullable, so a caller may leave the offset or the origin unset.
 */
using DalbeDex.Core.Modules._Experemental.Args;

namespace DalbeDex.Core.Modules._Experemental.FS.Args {
    public class SPFSSeekArgs : SPArgs {
        public int? Offset { get; set; }
        public int? Origin { get; set; }
    }
}
