/*
 * Maps the per-user application data folder Fennelin/Platform into App, Updates, Tmp and Data
 * subfolders, creating them as it is constructed. It also works out where the launcher lives and
 * which versions are known, depending on which executable is running. The launcher process uses
 * its own directory and file version, while the app process reads both from a path file the
 * launcher left in App. Static helpers for path checks, recursive delete and recursive copy are
 * shared with FennelinFolder, which does the per-folder work.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace DalbeDex
{
    public class FennelinFiles
    {
        /// <summary>
        /// File names looked up inside the folders below; APP_PATH names the text file that carries
        /// the launcher directory and version from the launcher to the app.
        /// </summary>
        public const string LAUNCHER_MSI = "DalbeDex.Launcher.msi";
        public const string LAUNCHER_EXE = "DalbeDex.Launcher.exe";
        public const string APP_EXE = "DalbeDex.App.exe";
        public const string APP_PATH = "DalbeDex.App.exe.path";
        public const string BUILD_ZIP = "Build.zip";

        public const string SETTINGS_JSON = "settings.json";
        public const string DATA_JSON = "data.json";

        private const string FENNELIN = "Fennelin";
        private const string PLATFORM = "Platform";
        private const string APP = "App";
        private const string UPDATES = "Updates";
        private const string TMP = "Tmp";
        private const string DATA = "Data";

        private readonly FennelinFolder _root;
        private readonly FennelinFolder _app;
        private readonly FennelinFolder _updates;
        private readonly FennelinFolder _tmp;
        private readonly FennelinFolder _data;
        private readonly FennelinFolder _launcher;

        private string _appVersion;
        private string _launcherVersion;

        public static string GetAssemblyVersion()
        {
           // Reads the file version of the running assembly, so it reports the version of
           // whichever executable, launcher or app, loaded this code.
           return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        }

        public static bool IsPathsEmpty(params string[] paths)
        {
            // Counts as empty when no parts are given or when any single part is null or empty, so
            // GetPath("x", "") falls back to the base folder rather than combining.
            if (paths == null || paths.Length == 0)
                return true;

            for (var i = 0; i < paths.Length; i++)
            {
                if (string.IsNullOrEmpty(paths[i]))
                    return true;
            }

            return false;
        }

        public static string CombinePaths(params string[] paths)
        {
            return Path.Combine(paths);
        }

        /// <summary>
        /// Deletes files first and then recurses into subfolders, so a folder is already empty when
        /// its own non-recursive Delete runs; with deleteCurrent false the top folder survives with
        /// nothing inside.
        /// </summary>
        public static void Delete(DirectoryInfo path, bool deleteCurrent)
        {
            foreach (FileInfo file in path.GetFiles())
            {
                file.Delete();
            }

            foreach (DirectoryInfo subDirectory in path.GetDirectories())
            {
                Delete(subDirectory, true);
            }

            if (deleteCurrent)
                path.Delete();
        }

        /// <summary>
        /// Recreates the source tree under target, overwriting files of the same name and leaving
        /// extra files already in target in place.
        /// </summary>
        public static void Copy(DirectoryInfo source, DirectoryInfo target)
        {
            Directory.CreateDirectory(target.FullName);

            foreach (FileInfo fi in source.GetFiles())
            {
                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }

            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                Copy(diSourceSubDir, target.CreateSubdirectory(diSourceSubDir.Name));
            }
        }

        public FennelinFiles()
        {
            // Each GetFolder call builds a FennelinFolder with create on, so constructing this
            // object makes Fennelin/Platform and its four subfolders on disk.
            _root = new FennelinFolder(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENNELIN, PLATFORM);
            _app = _root.GetFolder(APP);
            _updates = _root.GetFolder(UPDATES);
            _tmp = _root.GetFolder(TMP);
            _data = _root.GetFolder(DATA);
            // Must run after _app is set, because the app branch of CreateLauncher reads the path
            // file from it.
            _launcher = CreateLauncher();
        }

        private FennelinFolder CreateLauncher()
        {
            var thisPath = Assembly.GetExecutingAssembly().Location;
            // The process name picks the branch; any executable other than the two known names
            // gets a null Launcher and no versions.
            var processName = AppDomain.CurrentDomain.FriendlyName;

            if (processName == APP_EXE)
            {
                _appVersion = GetAssemblyVersion();

                var pathLauncher = _app.GetExistsPath(APP_PATH);

                if (pathLauncher != null)
                {
                    var data = File.ReadAllText(pathLauncher).Split('\n');

                    if (data.Length > 1)
                    {
                        _launcherVersion = data[1];
                        // create is false here, so the app never makes the launcher directory
                        // itself.
                        return new FennelinFolder(false, data[0]);
                    }
                }

                return null;
            }
            else if (processName == LAUNCHER_EXE)
            {
                _appVersion = null;
                _launcherVersion = GetAssemblyVersion();
                // In the launcher, the folder is the directory holding this executable.
                return new FennelinFolder(Path.GetDirectoryName(thisPath));
            }

            return null;
        }

        #region Properties

        public FennelinFolder Root
        {
            get { return _root; }
        }
        public FennelinFolder App
        {
            get { return _app; }
        }

        public FennelinFolder Updates
        {
            get { return _updates; }
        }

        public FennelinFolder Tmp
        {
            get { return _tmp; }
        }

        public FennelinFolder Data
        {
            get { return _data; }
        }

        public FennelinFolder Launcher
        {
            get { return _launcher; }
        }

        public string AppVersion
        {
            get { return _appVersion; }
        }

        public string LauncherVersion
        {
            get { return _launcherVersion; }
        }
        #endregion
    }
}
