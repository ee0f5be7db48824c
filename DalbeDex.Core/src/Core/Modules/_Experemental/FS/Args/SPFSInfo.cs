/*
 * Snapshot of a file or folder: path parts split from the given name, three timestamps as
 * formatted strings, and a size for files only.
 */
using System.IO;

namespace DalbeDex.Core.Modules._Experemental.FS.Args {
    public class SPFSInfo {
        /// <summary>
        /// Day, month and four-digit year, then 24-hour time to the minute, with seconds dropped.
        /// </summary>
        const string DATE_TIME_FORMAT = "dd.MM.yyyy HH:mm";
        public SPFSInfo(string name, FileSystemInfo info) {
            Name = name;
            ShortName = Path.GetFileName(Name);
            BaseName = Path.GetFileNameWithoutExtension(Name);
            Folder = Path.GetDirectoryName(Name);
            Extension = Path.GetExtension(Name);

            CreateAt = info.CreationTime.ToString(DATE_TIME_FORMAT);
            UpdateAt = info.LastWriteTime.ToString(DATE_TIME_FORMAT);
            AccessAt = info.LastAccessTime.ToString(DATE_TIME_FORMAT);

            // Size stays null for folders, because only FileInfo has a length.
            if(info is FileInfo fileInfo) { IsFolder = false; Size = fileInfo.Length; return; }
            IsFolder = true;
        }

        public string Name { get; set; }
        public string ShortName { get; set; }
        public string BaseName { get; set; }
        public string Folder { get; set; }
        public string Extension { get; set; }

        public string CreateAt { get; set; }
        public string UpdateAt { get; set; }
        public string AccessAt { get; set; }

        public long? Size { get; set; }
        public bool IsFolder { get; set; }
    }
}
