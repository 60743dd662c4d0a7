using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace Security.Tests
{
    /// <summary>
    /// An install folder of the Discovery Agent Updater (root/updater beside root/bin/main.cfg),
    /// started under mono-service with stubs/ and pwsh on the PATH, as the README shows.
    /// </summary>
    public sealed class UpdaterInstall : IDisposable
    {
        public string Root { get; } = ProgramRunner.NewTempDir();
        public string Updater => Path.Combine(Root, "updater");
        public string Bin => Path.Combine(Root, "bin");
        public string MainLog => Path.Combine(Updater, "log", "main.dbg");
        public string UpdateLog => Path.Combine(Updater, "update.log");
        private string LockFile => Path.Combine(Root, "lock");
        public int Pid { get; private set; }

        public UpdaterInstall(string deviceId = "dev-42")
        {
            var build = StandIn.BuildOutput("003_DiscoveryAgentUpdater", "net48");
            Directory.CreateDirectory(Updater);
            Directory.CreateDirectory(Bin);
            foreach (var file in Directory.GetFiles(build))
            {
                File.Copy(file, Path.Combine(Updater, Path.GetFileName(file)));
            }
            File.WriteAllText(Path.Combine(Bin, "main.cfg"), "deviceid=" + deviceId + "\r\n");
        }

        /// <summary>
        /// A DiscoveryAgentUpdate.zip holding version.txt and a da-update.ps1 that prints a line
        /// (whose first two words the updater drops) and writes marker.txt into the updater folder.
        /// </summary>
        public static void WriteUpdateZip(string path, string version)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                AddEntry(zip, "version.txt", version);
                AddEntry(zip, "da-update.ps1", "param([string]$ProxyFile = '')\nWrite-Output \"Step 1: installing update $(Get-Content version.txt)\"\nSet-Content -Path ../../marker.txt -Value 'updated'\n");
            }
        }

        private static void AddEntry(ZipArchive zip, string name, string text)
        {
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
            {
                writer.Write(text);
            }
        }

        public void Start(string args = "")
        {
            var info = new ProcessStartInfo("mono-service", $"-l:{LockFile} -d:{Updater} {Path.Combine(Updater, "DiscoveryAgentUpdater.exe")} {args}")
            {
                UseShellExecute = false,
            };
            info.EnvironmentVariables["PATH"] = Path.Combine(ProgramRunner.RepoDir, "stubs") + ":" + Path.Combine(ProgramRunner.RepoDir, ".tools") + ":" + Environment.GetEnvironmentVariable("PATH");
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process.Start(info).WaitForExit();
            ProgramRunner.WaitFor(() => File.Exists(LockFile) && File.ReadAllText(LockFile).Trim() != "", 20);
            Pid = int.Parse(File.ReadAllText(LockFile).Trim());
        }

        public bool Running => Directory.Exists("/proc/" + Pid);

        /// <summary>
        /// Asks the service to stop, as `kill $(cat LOCK)` does, and waits for the process to end.
        /// </summary>
        public void Stop()
        {
            Process.Start("kill", Pid.ToString()).WaitForExit();
            ProgramRunner.WaitFor(() => !Running, 20);
        }

        public string Read(string path) => File.Exists(path) ? File.ReadAllText(path) : "";

        public void Dispose()
        {
            if (Pid != 0 && Running)
            {
                Stop();
            }
        }
    }
}
