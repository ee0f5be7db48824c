/*
 * Search arguments with a callback: a name pattern and switches for folders and files, both on
 * unless turned off.
 */
using DalbeDex.Core.Modules._Experemental.Args;

namespace DalbeDex.Core.Modules._Experemental.FS.Args {
    public class SPFSSearchArgs : SPCallbackArgs {
        public string Pattern { get; set; }
        public bool Folders { get; set; } = true;
        public bool Files { get; set; } = true;
    }
}
