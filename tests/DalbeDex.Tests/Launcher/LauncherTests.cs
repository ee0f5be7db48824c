/*
 * Each test builds a throwaway home folder, copies the DalbeDex.Launcher.exe built beside the
 * tests into its Program Files/DalbeDex folder and runs it under mono. XDG_CONFIG_HOME is set to
 * home/config, which Mono uses for ApplicationData, so the Fennelin/Platform folder lands inside
 * home. Builds are zips holding a freshly compiled DalbeDex.App.exe and a version.txt. The app
 * writes "app <version>" to the file named by MARKER, which shows which build was started. The
 * tests then check what the launcher left in App, Updates and Tmp.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Microsoft.CSharp;
using Xunit;

namespace DalbeDex.Tests.Launcher
{
    /// <summary>
    /// Runs DalbeDex.Launcher.exe under Mono as a user would, with its ApplicationData folder
    /// (Fennelin/Platform/...) in a temporary folder.
    /// </summary>
    public class LauncherTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so no two tests share a home. Dispose removes it with
        /// everything the launcher wrote.
        /// </summary>
        private readonly string _home = Path.Combine(Path.GetTempPath(), "dalbedex-launcher-" + Guid.NewGuid().ToString("N"));
        private readonly string _launcherDir;
        private readonly string _platform;
        private readonly string _marker;

        public LauncherTests()
        {
            _launcherDir = Directory.CreateDirectory(Path.Combine(_home, "Program Files", "DalbeDex")).FullName;
            _platform = Path.Combine(_home, "config", "Fennelin", "Platform");
            _marker = Path.Combine(_home, "started.txt");
        }

        public void Dispose()
        {
            Directory.Delete(_home, true);
        }

        private string PlatformPath(params string[] paths)
        {
            return Path.Combine(_platform, Path.Combine(paths));
        }

        private string RunLauncher(string exeName = "DalbeDex.Launcher.exe")
        {
            var exe = Path.Combine(_launcherDir, exeName);
            // File.Copy does not overwrite, so a second run in one test needs the earlier copy
            // deleted first.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DalbeDex.Launcher.exe"), exe);

            var info = new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = _launcherDir
            };
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(_home, "config");
            info.EnvironmentVariables["MARKER"] = _marker;

            using (var process = Process.Start(info))
            {
                // Reading stdout to its end before waiting keeps the launcher from blocking on a
                // full pipe. The launcher must then exit within 60 seconds.
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return output;
            }
        }

        /// <summary>Makes a Build.zip holding a DalbeDex.App.exe that writes its name to the marker file.</summary>
        private void MakeBuildZip(string zipPath, string version)
        {
            var src = Directory.CreateDirectory(Path.Combine(_home, "build-" + version)).FullName;
            var source = "class App { static void Main() { System.IO.File.WriteAllText(" +
                         "System.Environment.GetEnvironmentVariable(\"MARKER\"), \"app " + version + "\"); } }";
            var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(src, "DalbeDex.App.exe") };
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            Assert.False(result.Errors.HasErrors);
            File.WriteAllText(Path.Combine(src, "version.txt"), version);
            Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
            // CreateFromDirectory puts the folder's contents at the zip root. The parent of
            // zipPath is created first because Updates may not exist yet.
            ZipFile.CreateFromDirectory(src, zipPath);
        }

        private string WaitForMarker()
        {
            // Polls for up to 20 seconds (200 × 100 ms). The extra pause gives the app time to
            // finish writing once the file exists. Gives null if no marker appeared.
            for (var i = 0; i < 200 && !File.Exists(_marker); i++)
                System.Threading.Thread.Sleep(100);

            System.Threading.Thread.Sleep(100);
            return File.Exists(_marker) ? File.ReadAllText(_marker) : null;
        }

        [Fact]
        public void RefusesToRunUnderAnotherName()
        {
            MakeBuildZip(Path.Combine(_launcherDir, "Build.zip"), "1");
            // The real launcher lies beside the renamed copy, so only the name rule can refuse.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DalbeDex.Launcher.exe"), Path.Combine(_launcherDir, "DalbeDex.Launcher.exe"));

            var output = RunLauncher("Setup.exe");

            Assert.Contains("[error]: File 'DalbeDex.Launcher.exe' not found.", output);
            Assert.False(File.Exists(PlatformPath("App", "DalbeDex.App.exe")));
            Assert.False(File.Exists(PlatformPath("Updates", "Build.zip")));
        }

        [Fact]
        public void FirstInstallUnpacksTheBuildBesideTheLauncherAndStartsTheApp()
        {
            MakeBuildZip(Path.Combine(_launcherDir, "Build.zip"), "1");

            RunLauncher();

            Assert.Equal("app 1", WaitForMarker());
            Assert.True(File.Exists(PlatformPath("App", "DalbeDex.App.exe")));
            Assert.False(File.Exists(PlatformPath("Updates", "Build.zip")));
            // Tmp must exist and be empty; GetFileSystemEntries throws if it is missing.
            Assert.Empty(Directory.GetFileSystemEntries(PlatformPath("Tmp")));
            Assert.True(File.Exists(Path.Combine(_launcherDir, "Build.zip")));

            // The .path file holds the launcher's folder on its first line and a version on the
            // second.
            var path = File.ReadAllText(PlatformPath("App", "DalbeDex.App.exe.path")).Split('\n');
            Assert.Equal(_launcherDir, path[0]);
            Assert.Equal("1.0.0.0", path[1]);
        }

        [Fact]
        public void UpdateReplacesTheInstalledApp()
        {
            MakeBuildZip(Path.Combine(_launcherDir, "Build.zip"), "1");
            RunLauncher();
            WaitForMarker();
            // Otherwise WaitForMarker would return the first run's "app 1" at once.
            File.Delete(_marker);
            File.WriteAllText(PlatformPath("App", "old.txt"), "old");
            // RunLauncher copies the launcher again, and File.Copy would throw on the existing
            // file.
            File.Delete(Path.Combine(_launcherDir, "DalbeDex.Launcher.exe"));
            MakeBuildZip(PlatformPath("Updates", "Build.zip"), "2");

            RunLauncher();

            Assert.Equal("app 2", WaitForMarker());
            Assert.Equal("2", File.ReadAllText(PlatformPath("App", "version.txt")));
            // old.txt going away shows the update replaces the App folder as a whole instead of
            // copying over it.
            Assert.False(File.Exists(PlatformPath("App", "old.txt")));
            Assert.False(File.Exists(PlatformPath("Updates", "Build.zip")));
            Assert.Empty(Directory.GetFileSystemEntries(PlatformPath("Tmp")));
        }

        [Fact]
        public void LauncherUpdateRunsInsteadOfTheApp()
        {
            MakeBuildZip(Path.Combine(_launcherDir, "Build.zip"), "1");
            var msi = PlatformPath("Updates", "DalbeDex.Launcher.msi");
            Directory.CreateDirectory(Path.GetDirectoryName(msi));
            // A shell script that writes the path it was run as ($0) to the marker. echo adds the
            // trailing newline the assertion expects.
            File.WriteAllText(msi, "#!/bin/sh\necho \"msi $0\" > \"$MARKER\"\n");
            Process.Start("chmod", "+x \"" + msi + "\"").WaitForExit();

            RunLauncher();

            // The expected path is under Tmp, so the update is moved out of Updates before it
            // runs, and it runs instead of installing the app.
            Assert.Equal("msi " + PlatformPath("Tmp", "DalbeDex.Launcher.msi") + "\n", WaitForMarker());
            Assert.False(File.Exists(msi));
            Assert.False(File.Exists(PlatformPath("App", "DalbeDex.App.exe")));
        }
    }
}
