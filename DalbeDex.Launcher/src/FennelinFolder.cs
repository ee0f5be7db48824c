/*
 * Wraps one base directory path and resolves, tests, creates, clears, copies and deletes files and
 * subfolders relative to it. Each relative operation goes through GetPath, which joins the given
 * parts onto the base, or returns the base itself when IsPathsEmpty reports any part null or
 * empty. Recursive delete and copy work is handed to the static helpers in FennelinFiles.
 */
using System.IO;

namespace DalbeDex
{
    public class FennelinFolder
    {
        private string _path;

        /// <summary>
        /// Only joins the parts; the directory is made on disk only when create is true, which the
        /// params-only constructor always passes.
        /// </summary>
        public FennelinFolder(bool create, params string[] paths)
        {
            _path = FennelinFiles.CombinePaths(paths);

            if (create)
                Create();
        }

        public FennelinFolder(params string[] paths)
            : this(true, paths)
        {
        }

        /// <summary>
        /// With no parts this ensures the base folder itself exists; it returns the full path
        /// either way.
        /// </summary>
        public string Create(params string[] paths)
        {
            var path = GetPath(paths);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            return path;
        }

        public string GetPath(params string[] paths)
        {
            if (FennelinFiles.IsPathsEmpty(paths))
                return _path;
            
            return FennelinFiles.CombinePaths(_path, FennelinFiles.CombinePaths(paths));
        }

        /// <summary>
        /// Returns null unless something exists at the path, either a file or a folder; callers use
        /// that null as their not-found signal.
        /// </summary>
        public string GetExistsPath(params string[] paths)
        {
            var path = GetPath(paths);

            if (!File.Exists(path) && !Directory.Exists(path))
                return null;

            return path;
        }

        /// <summary>
        /// The returned folder is created on disk at once through the params-only constructor; with
        /// empty parts it is this same instance.
        /// </summary>
        public FennelinFolder GetFolder(params string[] paths)
        {
            if (FennelinFiles.IsPathsEmpty(paths))
                return this;

            var path = FennelinFiles.CombinePaths(_path, FennelinFiles.CombinePaths(paths));

            return new FennelinFolder(path);
        }

        public bool Exists(params string[] paths)
        {
            return GetExistsPath(paths) != null;
        }

        /// <summary>
        /// Delete removes the folder and all its contents, while Clear below keeps the folder and
        /// empties it; both do nothing when the target is missing.
        /// </summary>
        public void Delete(params string[] paths)
        {
            var path = GetExistsPath(paths);

            if (path == null)
                return;

            FennelinFiles.Delete(new DirectoryInfo(path), true);
        }

        public void Clear(params string[] paths)
        {
            var path = GetExistsPath(paths);

            if (path == null)
                return;

            FennelinFiles.Delete(new DirectoryInfo(path), false);
        }

        public void CopyFrom(string path)
        {
            // Merges into this folder: existing files with the same names are overwritten and
            // other files stay.
            FennelinFiles.Copy(new DirectoryInfo(path), new DirectoryInfo(GetPath()));
        }

        public void CopyFrom(FennelinFolder folder)
        {
            CopyFrom(folder.GetPath());
        }

        public void CopyTo(string path)
        {
            FennelinFiles.Copy(new DirectoryInfo(GetPath()), new DirectoryInfo(path));
        }

        public void CopyTo(FennelinFolder folder)
        {
            CopyTo(folder.GetPath());
        }

        public string CopyFile(string filePath)
        {
            // Only the file name is kept, so the copy lands directly in the base folder whatever
            // directory it came from.
            var fileName = Path.GetFileName(filePath);
            var path = GetPath(fileName);

            File.Copy(filePath, path, true);

            return path;
        }

        public string MoveFile(string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            var path = GetPath(fileName);

            // Copy then delete: the destination is overwritten, and the source is removed only if
            // the copy did not throw.
            File.Copy(filePath, path, true);
            File.Delete(filePath);

            return path;
        }

        public void DeleteFile(string path)
        {
            if (path == null || path == string.Empty)
                return;

            var existPath = GetExistsPath(path);

            if (existPath == null)
                return;

            File.Delete(existPath);
        }

        public void DeleteFile(string path, string extension)
        {
            if (path == null || path == string.Empty)
                return;

            var pathRoot = GetPath();
            // Searches the base folder only, not its subfolders; wildcards can match several
            // files, so "log" with extension "*" removes every log.* file.
            var files = Directory.GetFiles(pathRoot, path + "." + extension);

            foreach (var f in files)
            {
                File.Delete(f);
            }
        }
    }
}
