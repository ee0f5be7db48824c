/*
 * Launcher entry point that installs or updates the app and then starts it. It hands off to a
 * pending MSI in Updates if there is one. Otherwise it seeds Updates with the bundled Build.zip
 * when the app is missing, unpacks any Build.zip in Updates into App through Tmp, records its own
 * location and version for the app, and runs the app.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace DalbeDex.Launcher
{
    internal class Program
    {
        private static void Main()
        {
            var files = new FennelinFiles();

            if (files.Launcher?.GetExistsPath(FennelinFiles.LAUNCHER_EXE) == null)
            {
                Logger.Error("File '" + FennelinFiles.LAUNCHER_EXE + "' not found.");
                return;
            }
            
            // Tmp must start empty because ZipFile.ExtractToDirectory throws when a file it would
            // write already exists.
            files.Tmp.Clear();

            var pathMsiLauncher = files.Updates.GetExistsPath(FennelinFiles.LAUNCHER_MSI);

            if (pathMsiLauncher != null)
            {
                // The installer is moved out of Updates before it starts, so it is not run again
                // on the next launch.
                Process.Start(files.Tmp.MoveFile(pathMsiLauncher));
                return;
            }

            var pathExeApp = files.App.GetExistsPath(FennelinFiles.APP_EXE);

            if (pathExeApp == null)
            {
                var pathZipBuild = files.Launcher.GetExistsPath(FennelinFiles.BUILD_ZIP);

                if (pathZipBuild == null)
                {
                    Logger.Error("File '" + FennelinFiles.BUILD_ZIP + "' not found.");
                }
                else
                {
                    files.Updates.CopyFile(pathZipBuild);
                }
            }

            var pathUpdateZipBuild = files.Updates.GetExistsPath(FennelinFiles.BUILD_ZIP);

            if (pathUpdateZipBuild != null)
            {
                // Extracting to Tmp first means App is cleared only after the archive has unpacked
                // without throwing.
                ZipFile.ExtractToDirectory(pathUpdateZipBuild, files.Tmp.GetPath());

                files.App.Clear();
                files.App.CopyFrom(files.Tmp);
                files.Tmp.Clear();
                files.Updates.DeleteFile(FennelinFiles.BUILD_ZIP);
            }

            pathExeApp = files.App.GetExistsPath(FennelinFiles.APP_EXE);

            if (pathExeApp != null)
            {
                var path = files.App.GetPath(FennelinFiles.APP_PATH);
                // This is the file CreateLauncher reads in the app process: the launcher
                // directory, a newline, then the launcher version.
                File.WriteAllText(files.App.GetPath(path), files.Launcher.GetPath() + "\n" + files.LauncherVersion);
                Process.Start(pathExeApp);
            }
            else
            {
                Logger.Error("File '" + FennelinFiles.APP_EXE + "' not found.");
            }
        }
    }
}
