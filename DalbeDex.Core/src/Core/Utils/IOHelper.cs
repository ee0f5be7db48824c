/*
 * Copies a directory tree recursively, overwriting files of the same name, and empties a directory
 * tree while keeping listed paths. Each public method wraps its path in a DirectoryInfo and hands
 * it to a private recursive overload.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DalbeDex.Core.Utils {
    public class IOHelper {
        public static void Copy(string sourceDirectory, string targetDirectory) {
            var sourceInfo = new DirectoryInfo(sourceDirectory);
            var targetInfo = new DirectoryInfo(targetDirectory);
            Copy(sourceInfo, targetInfo);
        }

        static void Copy(DirectoryInfo source, DirectoryInfo target) {
            Directory.CreateDirectory(target.FullName);
            foreach (var fi in source.GetFiles()) {
                // Passing true replaces a file already at the target.
                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }

            foreach (var diSourceSubDir in source.GetDirectories()) {
                var nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                Copy(diSourceSubDir, nextTargetSubDir);
            }
        }

        public static void Delete(string directory, List<string> skip = null) {
            if (skip == null) {
                skip = new List<string>();
            } else {
                // Entries are trimmed and lowercased in the caller's own list, matching how full
                // paths are compared below, so entries must be full paths.
                for (var ii = 0; ii < skip.Count; ii++) skip[ii] = skip[ii].Trim().ToLower();
            }

            // Passing false keeps the given directory itself while its contents are removed.
            Delete(new DirectoryInfo(directory), false, skip);
        }

        static void Delete(DirectoryInfo directory, bool del, List<string> skip) {
            foreach (var fileInfo in directory.GetFiles()) {
                if (skip.Contains(fileInfo.FullName.Trim().ToLower())) {
                    continue;
                }

                fileInfo.Delete();
            }

            foreach (var subDir in directory.GetDirectories()) {
                if (skip.Contains(subDir.FullName.Trim().ToLower())) {
                    continue;
                }

                Delete(subDir, true, skip);
            }

            // Runs after files and subdirectories are handled, since this call removes only an
            // empty directory.
            if (del) directory.Delete();
        }
    }
}
