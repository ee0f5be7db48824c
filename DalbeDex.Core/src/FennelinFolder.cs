using System.IO;

namespace DalbeDex
{
    /// <summary>
    /// FennelinFolder class to manage basic operations with a specified directory
    /// </summary>
    public class FennelinFolder
    {
        private string _path;

        /// <summary>
        /// Constructor to check if the specified path exists and if not create the specified path
        /// </summary>
        /// <param name="create">if true, creates the specified directories if they don't already exist</param>
        /// <param name="paths">directory paths to ensure their existence</param>
        public FennelinFolder(bool create, params string[] paths)
        {
            // Unlike GetPath, the constructor keeps no separate base; the combined paths become
            // the folder's own path.
            _path = FennelinFiles.CombinePaths(paths);
            // The params-only constructor passes true, so constructing a folder that way creates
            // it on disk.
            if (create)
                Create();
        }

        /// <summary>
        /// Default constructor that calls the other constructor with the create parameter set to true
        /// </summary>
        /// <param name="paths">directory paths to ensure their existence</param>
        public FennelinFolder(params string[] paths) : this(true, paths)
        { }

        /// <summary>
        /// Create a path of directories if it isn't already exists
        /// </summary>
        /// <param name="paths">path to appended to this path in this object</param>
        /// <returns>path</returns>
        public string Create(params string[] paths)
        {
            // Directory.CreateDirectory also creates any missing parent directories. An existing
            // directory is left as it is, and the path is returned either way.
            string path = GetPath(paths);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Retrieve the complete path appended with the specified paths array
        /// </summary>
        /// <param name="paths">path to appended to this path in this object</param>
        /// <returns>path</returns>
        public string GetPath(params string[] paths)
        {
            // With no paths this returns the folder's own path, which is what CopyFrom and CopyTo
            // rely on when they call GetPath().
            if (FennelinFiles.IsPathsEmpty(paths))
                return _path;
            return FennelinFiles.CombinePaths(_path, FennelinFiles.CombinePaths(paths));
        }

        /// <summary>
        /// Retrieve the path appended with the specified paths array if it exists. If it doesn't exist return null.
        /// </summary>
        /// <param name="paths">path to appended to this path in this object</param>
        /// <returns>path</returns>
        public string GetExistsPath(params string[] paths)
        {
            string path = GetPath(paths);
            // A file and a directory both count as existing, so callers may get back either kind
            // of path.
            if (!File.Exists(path) && !Directory.Exists(path))
                return null;
            return path;
        }

        /// <summary>
        /// Get a directory appended with the specified paths array in SpotoFolder
        /// </summary>
        /// <param name="paths">path to appended to this path in this object</param>
        /// <returns>folder</returns>
        public FennelinFolder GetFolder(params string[] paths)
        {
            // This returns the same instance rather than a new object.
            if (FennelinFiles.IsPathsEmpty(paths))
                return this;
            string path = FennelinFiles.CombinePaths(_path, FennelinFiles.CombinePaths(paths));
            // This goes through the params-only constructor, so the subfolder is created on disk
            // as soon as it is requested.
            return new FennelinFolder(path);
        }

        /// <summary>
        /// Checks if the path exists appended with the specified paths array
        /// </summary>
        /// <param name="paths">path to appended to this path in this object</param>
        /// <returns></returns>
        public bool Exists(params string[] paths) => GetExistsPath(paths) != null;

        /// <summary>
        /// Delete a file or directory
        /// </summary>
        /// <param name="paths">path of the file or directory to delete</param>
        public void Delete(params string[] paths)
        {
            // A path that does not exist is silently ignored instead of raising an error.
            string path = GetExistsPath(paths);
            if (path == null)
                return;
            FennelinFiles.Delete(new DirectoryInfo(path), true);
        }

        /// <summary>
        /// Clear the contents of a directory
        /// </summary>
        /// <param name="paths">path of the directory to clear</param>
        public void Clear(params string[] paths)
        {
            // This uses the same lookup as Delete, and only the flag passed to FennelinFiles.Delete
            // differs.
            string path = GetExistsPath(paths);
            if (path == null)
                return;
            FennelinFiles.Delete(new DirectoryInfo(path), false);
        }

        /// <summary>
        /// Copy from specified path to this path
        /// </summary>
        /// <param name="path">copies from this path</param>
        public void CopyFrom(string path) =>
            FennelinFiles.Copy(new DirectoryInfo(path), new DirectoryInfo(GetPath()));

        /// <summary>
        /// Copy from specified folder path to this path
        /// </summary>
        /// <param name="folder">copies from this folder path</param>
        public void CopyFrom(FennelinFolder folder) => CopyFrom(folder.GetPath());

        /// <summary>
        /// Copy to specified folder path from this path
        /// </summary>
        /// <param name="path">copies this path to the folder path</param>
        public void CopyTo(string path) =>
            FennelinFiles.Copy(new DirectoryInfo(GetPath()), new DirectoryInfo(path));

        /// <summary>
        /// Copy to specified folder path from this path
        /// </summary>
        /// <param name="folder">copies this path to the folder path</param>
        public void CopyTo(FennelinFolder folder) => CopyTo(folder.GetPath());

        /// <summary>
        /// Copy the specified file in the path of this folder
        /// </summary>
        /// <param name="filePath">path of file that will be copied to this folder</param>
        /// <returns></returns>
        public string CopyFile(string filePath)
        {
            // Only the file name is kept, so "C:\in\a.txt" lands at GetPath("a.txt") inside this
            // folder.
            string fileName = Path.GetFileName(filePath);
            string path = GetPath(fileName);
            // Overwrite is true, so an existing file with the same name in this folder is
            // replaced.
            File.Copy(filePath, path, true);
            return path;
        }

        /// <summary>
        /// Move the specified file into the path of this folder
        /// </summary>
        /// <param name="filePath">path of file that will be moved to this folder</param>
        /// <returns></returns>
        public string MoveFile(string filePath)
        {
            string fileName = Path.GetFileName(filePath);
            string path = GetPath(fileName);
            // Copy-then-delete lets an existing target be overwritten. If the delete fails, the
            // file is left in both places.
            File.Copy(filePath, path, true);
            File.Delete(filePath);
            return path;
        }

        /// <summary>
        /// Delete a file with the specified path
        /// </summary>
        /// <param name="path">path of the file to be deleted</param>
        public void DeleteFile(string path)
        {
            // This guard keeps a null or empty name from resolving to the folder path itself.
            if (path == null || path == string.Empty)
                return;
            string fullPath = GetExistsPath(path);
            if (fullPath != null)
                File.Delete(fullPath);
        }

        /// <summary>
        /// Delete a file with the specified path
        /// </summary>
        /// <param name="path">path of the file to be deleted</param>
        /// <param name="extension">extension of the file to be deleted</param>
        public void DeleteFile(string path, string extension)
        {
            if (path == null || path == string.Empty)
                return;

            // Only files directly in this folder are searched, and wildcards pass through. For
            // example, path "*" with extension "log" deletes every .log file here.
            string[] filePaths = Directory.GetFiles(GetPath(), $"{path}.{extension}");
            foreach (string filePath in filePaths)
            {
                File.Delete(filePath);
            }

        }
    }
}
