using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        private readonly StandIn backend;

        public string Folder { get; } = ProgramRunner.NewTempDir();
        public string Url { get; } = "http://127.0.0.1:" + StandIn.FreePort();

        public ComplianceBackend(string plainKey = PlainKey)
        {
            TestSettings.UseSharedKey(PlainKey);
            string dll = Path.Combine(StandIn.BuildOutput("stubs/ComplianceBackend", "net10.0"), "ComplianceBackend.dll");
            backend = new StandIn("dotnet", $"\"{dll}\" {Url} {plainKey} \"{Folder}\"", "listening");
        }

        /// <summary>
        /// The requests it answered, each as "METHOD path -> status", and the scan results it printed.
        /// </summary>
        public List<string> Output => backend.Output.Where(line => line != "listening").ToList();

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

        public void Dispose() => backend.Dispose();
    }
}
