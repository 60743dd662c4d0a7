using ComplianceMonitor;
using ComplianceMonitor.Monitoring;
using ComplianceMonitorCommon;
using ComplianceMonitorCommunicator;
using ComplianceMonitorCommunicator.DTOs;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xunit;

namespace Security.Tests
{
    public class ComplianceBackendTests
    {
        /// <summary>
        /// Static, so every test in this class shares one key name per test run; the random part
        /// keeps values of other runs apart.
        /// </summary>
        private static readonly string RegistryPath = @"Software\SecurityTests\" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// The hive-qualified form goes into the rules' CheckPattern, while SetRegistryValue writes
        /// RegistryPath under Registry.CurrentUser, so both name the same key.
        /// </summary>
        private static readonly string RegistryKey = @"HKEY_CURRENT_USER\" + RegistryPath;

        [Fact]
        public void GetBenchmarkStoresTheBenchmarkAndKeepsItWhenUnchanged()
        {
            // Each test owns a backend process, port and benchmark folder, disposed when the test
            // ends.
            using (var backend = new ComplianceBackend())
            {
                // A new temporary work folder, so no database of an earlier run is found.
                string workDir = ProgramRunner.NewTempDir();
                string id = Guid.NewGuid().ToString();
                // Two rules, which is the count AssertStored expects after each of the two runs.
                backend.WriteBenchmark(id, "Windows11", (Guid.NewGuid().ToString(), RegistryKey + @"\A"), (Guid.NewGuid().ToString(), RegistryKey + @"\B"));

                Assert.Equal(0, backend.RunMonitor("getbenchmark", workDir, "Windows11").ExitCode);
                AssertStored(workDir, id, 2);

                Assert.Equal(0, backend.RunMonitor("getbenchmark", workDir, "Windows11").ExitCode);
                Assert.Contains($"GET /api/CISBenchmark/{id}/Windows11 -> 304", backend.Output);
                AssertStored(workDir, id, 2);
            }
        }

        [Fact]
        public void ScanSendsTheRegistryValuesAndThenOnlyTheChanges()
        {
            using (var backend = new ComplianceBackend())
            {
                string workDir = ProgramRunner.NewTempDir();
                string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString();
                // Values are written before the first scan, so that scan must send both of them.
                SetRegistryValue("First", "on");
                SetRegistryValue("Second", "5");
                backend.WriteBenchmark(Guid.NewGuid().ToString(), "Scan", (first, RegistryKey + @"\First"), (second, RegistryKey + @"\Second"));

                Assert.Equal(0, backend.RunMonitor("scan", workDir, "Scan").ExitCode);
                Assert.Contains(backend.Output, l => l.StartsWith($"rule {first} = 'on'"));
                Assert.Contains(backend.Output, l => l.StartsWith($"rule {second} = '5'"));

                // Only Second changes, so the second scan must report exactly one rule.
                SetRegistryValue("Second", "6");
                // Counted before the run so that Skip below keeps only the lines this scan
                // produced.
                int before = backend.Output.Count;
                Assert.Equal(0, backend.RunMonitor("scan", workDir, "Scan").ExitCode);
                var sent = backend.Output.Skip(before).Where(l => l.StartsWith("rule ")).ToList();
                Assert.StartsWith($"rule {second} = '6'", Assert.Single(sent));
            }
        }

        [Fact]
        public void ScanRefetchesTheBenchmarkWhenTheBackendAnswersGone()
        {
            using (var backend = new ComplianceBackend())
            {
                string workDir = ProgramRunner.NewTempDir();
                string oldId = Guid.NewGuid().ToString(), newId = Guid.NewGuid().ToString(), rule = Guid.NewGuid().ToString();
                backend.WriteBenchmark(oldId, "Gone", (Guid.NewGuid().ToString(), RegistryKey + @"\Old"));
                Assert.Equal(0, backend.RunMonitor("getbenchmark", workDir, "Gone").ExitCode);
                backend.WriteBenchmark(newId, "Gone", (rule, RegistryKey + @"\New"));

                Assert.Equal(0, backend.RunMonitor("scan", workDir, "Gone").ExitCode);
                var output = backend.Output;
                // Skip(1) drops the GET of the earlier getbenchmark run, so the scan's requests
                // must start with the refused post; the refetch still names oldId and gets 200
                // because the file's Id now differs.
                Assert.Equal(new[] { "POST /api/ComplianceMonitor/ScanResult -> 410", $"GET /api/CISBenchmark/{oldId}/Gone -> 200", "POST /api/ComplianceMonitor/ScanResult -> 200" },
                    output.Where(l => l.Contains("ScanResult") || l.Contains("/api/CISBenchmark/")).Skip(1));
                // The second post carries the new benchmark id.
                Assert.Contains(output, l => l == $"scan of A1 for benchmark {newId}");
                // The refetched benchmark, with its single rule, has replaced the old one in the
                // database.
                AssertStored(workDir, newId, 1);
            }
        }

        [Fact]
        public void AnUnsharedKeyIsRefusedAtOnceWithoutRetries()
        {
            using (var backend = new ComplianceBackend("another-key"))
            {
                backend.WriteBenchmark(Guid.NewGuid().ToString(), "Windows11");
                var watch = Stopwatch.StartNew();
                Assert.Equal(255, backend.RunMonitor("getbenchmark", ProgramRunner.NewTempDir(), "Windows11").ExitCode);
                // The whole run must end within ten seconds, so no long retry delay may be waited
                // out.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
                // Exactly one request arrives: the authentication post, refused with 401, and the
                // monitor sends nothing after it.
                Assert.Equal(new[] { "POST /api/Authentication -> 401" }, backend.Output);
            }
        }

        [Fact]
        public void EachRequestReleasesItsConnection()
        {
            using (var backend = new ComplianceBackend())
            {
                Guid id = Guid.NewGuid();
                backend.WriteBenchmark(id.ToString(), "Windows11");
                var communicator = new RestComplianceMonitorCommunicator(backend.Url, TestSettings.Encrypt(ComplianceBackend.PlainKey), new RestSharpFactoryForIRestClient());

                Assert.True(communicator.Authorize("A1"));
                Assert.NotNull(communicator.GetBenchmark("Windows11", null));
                Assert.Equal(200, communicator.SendConfigurationData(new CMScanResultDto { ApplianceId = "A1", BenchmarkId = id, Rules = new List<CMScanResultRuleDto>(), Timestamp = DateTime.UtcNow }).StatusCode);

                // Established connections to the backend's port: /proc/net/tcp lines whose remote
                // address ends in the port (hex) and whose state is 01.
                string remote = ":" + new Uri(backend.Url).Port.ToString("X4");
                // Fields are split on spaces. Index 2 is the remote address as hex IP:PORT and
                // index 3 is the state. The header row never matches. For port 5000 the suffix is
                // :1388.
                Func<int> open = () => System.IO.File.ReadAllLines("/proc/net/tcp").Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Count(f => f[2].EndsWith(remote) && f[3] == "01");
                // Polls until every connection to the backend port has closed, and reports how
                // many remain if that does not happen.
                Assert.True(ProgramRunner.WaitFor(() => open() == 0, 5), open() + " connections left open");
            }
        }

        [Fact]
        public void SendTheChangesRetriesOnlyFailuresWithGrowingDelays()
        {
            // One change is enough; each case below counts the sends and the recorded delays.
            var changes = new List<TheChange> { new TheChange { RuleId = Guid.NewGuid(), Value = "1", Timestamp = DateTime.UtcNow } };

            // Six failures are queued; a seventh call would empty the queue and throw, so the
            // counts below hold only while MaximumRetries is six or fewer.
            var failing = new FakeCommunicator(500, 500, 500, 500, 500, 500);
            var delayer = new RecordingDelayer();
            // Only the communicator and the delayer are given; the other four constructor
            // arguments are null.
            var result = new Monitor(null, failing, null, delayer, null, null).SendTheChanges("A1", Guid.NewGuid().ToString(), changes, DateTime.UtcNow);
            Assert.Equal(SendScanDataResultType.Failed, result.ResultType);
            Assert.Equal(Monitor.MaximumRetries, failing.Calls);
            // Every failed send, the last one included, is followed by one delay.
            Assert.Equal(Monitor.MaximumRetries, delayer.Delays.Count);
            for (int i = 0; i < delayer.Delays.Count; i++)
            {
                // Delay i, counted from zero, lies between (i+1)*10000 and (i+1)*10000+9000 ms: 10
                // to 19 seconds first, then 20 to 29, and so on.
                Assert.InRange(delayer.Delays[i], (i + 1) * 10000, (i + 1) * 10000 + 9000);
            }

            // -1 makes the first send throw; the monitor waits once, and the 200 of the second
            // send ends the loop.
            var recovering = new FakeCommunicator(-1, 200);
            delayer = new RecordingDelayer();
            result = new Monitor(null, recovering, null, delayer, null, null).SendTheChanges("A1", Guid.NewGuid().ToString(), changes, DateTime.UtcNow);
            Assert.Equal(SendScanDataResultType.Success, result.ResultType);
            Assert.Equal(2, recovering.Calls);
            Assert.Single(delayer.Delays);

            // A 410 ends at once with BenchmarkUpdateRequired, with no retry and no delay.
            var gone = new FakeCommunicator(410);
            delayer = new RecordingDelayer();
            result = new Monitor(null, gone, null, delayer, null, null).SendTheChanges("A1", Guid.NewGuid().ToString(), changes, DateTime.UtcNow);
            Assert.Equal(SendScanDataResultType.BenchmarkUpdateRequired, result.ResultType);
            Assert.Equal(1, gone.Calls);
            Assert.Empty(delayer.Delays);

            // A missing response yields null after a single call, without retries.
            var silent = new FakeCommunicator(0);
            Assert.Null(new Monitor(null, silent, null, new RecordingDelayer(), null, null).SendTheChanges("A1", Guid.NewGuid().ToString(), changes, DateTime.UtcNow));
            Assert.Equal(1, silent.Calls);
        }

        /// <summary>
        /// Mono keeps registry writes in memory for a while; Flush lets the program see them.
        /// </summary>
        private static void SetRegistryValue(string name, string value)
        {
            // CreateSubKey opens the key or creates it together with any missing parent keys.
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                key.SetValue(name, value);
                key.Flush();
            }
        }

        private static void AssertStored(string workDir, string benchmarkId, int ruleCount)
        {
            using (var storage = ComplianceMonitorTests.OpenStorage(System.IO.Path.Combine(workDir, "ComplianceMonitor"), "A1"))
            {
                // The tests store under the types Windows11 and Gone, so whichever one is present
                // is compared; a benchmark stored only under another type gives null here.
                Assert.Equal(benchmarkId, storage.GetBenchmarkId("Windows11") ?? storage.GetBenchmarkId("Gone"));
                Assert.Equal(ruleCount, storage.LoadRules(benchmarkId).Count);
            }
        }

        private class RecordingDelayer : IDelayer
        {
            public List<int> Delays { get; } = new List<int>();

            /// <summary>
            /// Records each requested delay instead of sleeping, so the retry test finishes at
            /// once.
            /// </summary>
            public void Delay(int milisecondsDelay) => Delays.Add(milisecondsDelay);
        }

        /// <summary>
        /// Answers each send with the next status; -1 throws instead, and 0 gives no response.
        /// </summary>
        private class FakeCommunicator : IComplianceMonitorCommunicator
        {
            /// <summary>
            /// The statuses to answer with, used in order, one per call.
            /// </summary>
            private readonly Queue<int> statuses;

            public FakeCommunicator(params int[] statuses) => this.statuses = new Queue<int>(statuses);

            public int Calls { get; private set; }

            public SendScanDataResultDto SendConfigurationData(CMScanResultDto configurationData)
            {
                Calls++;
                // Dequeue throws InvalidOperationException on an empty queue, so a call beyond the
                // given statuses fails the test.
                int status = statuses.Dequeue();
                if (status < 0)
                {
                    throw new System.Net.Http.HttpRequestException("connection refused");
                }
                if (status == 0)
                {
                    return null;
                }
                return new SendScanDataResultDto { StatusCode = status, ErrorMessage = "" };
            }

            /// <summary>
            /// The retry test never needs these two members; calling either throws.
            /// </summary>
            public CISBenchmarkDataCollectionDto GetBenchmark(string benchmarkType, string currentBenchmarkId) => throw new NotSupportedException();

            public bool Authorize(string applianceId) => throw new NotSupportedException();
        }
    }
}
