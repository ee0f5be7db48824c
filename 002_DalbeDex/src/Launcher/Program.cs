using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace DalbeDex.Launcher
{
    internal class Program
    {
        private static void Main()
        {
            var log = new FennelinFiles();

            if (log.Launcher?.GetExistsPath(FennelinFiles.LAUNCHER_EXE) == null)
            {
                Logger.Error("File '" + FennelinFiles.LAUNCHER_EXE + "' not found.");
                return;
            }
            
            log.Tmp.Clear();

            var pathMsiLauncher = log.Updates.GetExistsPath(FennelinFiles.LAUNCHER_MSI);

            if (pathMsiLauncher != null)
            {
                Process.Start(log.Tmp.MoveFile(pathMsiLauncher));
                return;
            }

            var pathExeApp = log.App.GetExistsPath(FennelinFiles.APP_EXE);

            if (pathExeApp == null)
            {
                var pathZipBuild = log.Launcher.GetExistsPath(FennelinFiles.BUILD_ZIP);

                if (pathZipBuild == null)
                {
                    Logger.Error("File '" + FennelinFiles.BUILD_ZIP + "' not found.");
                }
                else
                {
                    log.Updates.CopyFile(pathZipBuild);
                }
            }

            var pathUpdateZipBuild = log.Updates.GetExistsPath(FennelinFiles.BUILD_ZIP);

            if (pathUpdateZipBuild != null)
            {
                ZipFile.ExtractToDirectory(pathUpdateZipBuild, log.Tmp.GetPath());

                log.App.Clear();
                log.App.CopyFrom(log.Tmp);
                log.Tmp.Clear();
                log.Updates.DeleteFile(FennelinFiles.BUILD_ZIP);
            }

            pathExeApp = log.App.GetExistsPath(FennelinFiles.APP_EXE);

            if (pathExeApp != null)
            {
                var path = log.App.GetPath(FennelinFiles.APP_PATH);
                File.WriteAllText(log.App.GetPath(path), log.Launcher.GetPath() + "\n" + log.LauncherVersion);
                Process.Start(pathExeApp);
            }
            else
            {
                Logger.Error("File '" + FennelinFiles.APP_EXE + "' not found.");
            }
        }
    }
}
