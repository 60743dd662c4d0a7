using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Security.Tests
{
    /// <summary>
    /// Starts stubs/ComplianceBackend on a free port of 127.0.0.1 with a folder of its own, and
    /// collects what it prints.
    /// </summary>
    public sealed class ComplianceBackend : IDisposable
    {
        public const string PlainKey = "test-shared-key";
        private readonly Process process;
        private readonly List<string> output = new List<string>();

        public string Folder { get; } = ProgramRunner.NewTempDir();
        public string Url { get; }

        public ComplianceBackend(string plainKey = PlainKey)
        {
            TestSettings.UseSharedKey(PlainKey);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var binDir = new DirectoryInfo(ProgramRunner.BinDir);
            string dll = Path.Combine(ProgramRunner.RepoDir, "stubs", "ComplianceBackend", "bin", binDir.Parent.Name, "net10.0", "ComplianceBackend.dll");
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {Url} {plainKey} \"{Folder}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            process.OutputDataReceived += (s, e) => { lock (output) { if (e.Data != null) output.Add(e.Data); } };
            process.BeginOutputReadLine();
            for (int i = 0; i < 100 && !Listening(); i++)
            {
                Thread.Sleep(200);
            }
        }

        public List<string> Output
        {
            get { lock (output) { return output.ToList(); } }
        }

        public void WriteBenchmark(string id, string type, params (string RuleId, string Pattern)[] rules)
        {
            string ruleJson = string.Join(",", rules.Select(r => $"{{\"Id\":\"{r.RuleId}\",\"RuleName\":\"rule\",\"CheckType\":\"Registry\",\"CheckPattern\":\"{r.Pattern.Replace(@"\", @"\\")}\"}}"));
            File.WriteAllText(Path.Combine(Folder, type + ".json"), $"{{\"Id\":\"{id}\",\"Type\":\"{type}\",\"CISBenchmarkRules\":[{ruleJson}]}}");
        }

        public (int ExitCode, string Output) RunMonitor(string command, string workDir, string benchmarkType)
        {
            var result = ProgramRunner.Run(ComplianceMonitorTests.Exe, "-command", command, "-applianceId", "A1", "-workdir", workDir, "-baseUrl", Url, "-benchmarkType", benchmarkType);
            // The stand-in's last lines may still be on their way.
            for (int count = -1; count != Output.Count; Thread.Sleep(300))
            {
                count = Output.Count;
            }
            return result;
        }

        private bool Listening()
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(new Uri(Url).Host, new Uri(Url).Port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            try { process.Kill(); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }
}
