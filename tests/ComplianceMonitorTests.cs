/*
 * Tests ComplianceMonitor.exe, run as a separate process through ProgramRunner, and also its
 * SQLite storage and registry collector in-process. Tests that read the database first run the
 * program's clear command in a fresh work folder, so that the program creates the encrypted
 * database. They then open it with OpenStorage, using the same shared key and appliance id the
 * program gets. Exe and OpenStorage are also used by ComplianceBackendTests.
 */
using ComplianceMonitor;
using ComplianceMonitorDetective;
using ComplianceMonitorDetective.DataMiners;
using Microsoft.Win32;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Security.Tests
{
    public class ComplianceMonitorTests
    {
        public const string Exe = "ComplianceMonitor.exe";

        [Fact]
        public void VersionSwitchPrintsTheVersion()
        {
            var result = ProgramRunner.Run(Exe, "-v");
            Assert.Equal(0, result.ExitCode);
            Assert.Equal("2026.07.10.01", result.Output.Trim());
        }

        [Fact]
        public void ClearEmptiesTheEncryptedDatabase()
        {
            string workDir = ProgramRunner.NewTempDir();
            string dbPath = Path.Combine(workDir, "ComplianceMonitor");
            string benchmarkId = Guid.NewGuid().ToString();
            Guid ruleId = Guid.NewGuid();
            // The program creates the encrypted database from its template; the test fills it.
            Assert.Equal(0, ProgramRunner.Run(Exe, "-command", "clear", "-applianceId", "A1", "-workdir", workDir).ExitCode);
            using (var storage = OpenStorage(dbPath, "A1"))
            {
                storage.SelfCheck();
                // A benchmark, a rule of it and a value for that rule, one in each place that
                // clear must then empty.
                Assert.True(storage.SaveNewBenchmark(benchmarkId, "Windows 11"));
                storage.SaveRules(new List<RuleModel> { new RuleModel { RuleId = ruleId.ToString(), BenchmarkId = benchmarkId, CheckType = "Registry", CheckPattern = @"HKEY_CURRENT_USER\x\y" } });
                storage.AddNewValues(new Dictionary<Guid, string> { { ruleId, "1" } }, DateTime.UtcNow);
                Assert.Single(storage.LoadRules(benchmarkId));
            }

            // This second clear runs on the database the test has just filled.
            var result = ProgramRunner.Run(Exe, "-command", "clear", "-applianceId", "A1", "-workdir", workDir);

            Assert.Equal(0, result.ExitCode);
            // The log is written into the work folder next to the database.
            Assert.True(File.Exists(Path.Combine(workDir, "ComplianceMonitor.log")));
            using (var storage = OpenStorage(dbPath, "A1"))
            {
                Assert.Null(storage.GetBenchmark("Windows 11"));
                Assert.Empty(storage.LoadRules(benchmarkId));
                Assert.Empty(storage.GetPrevious(benchmarkId));
            }
        }

        [Fact]
        public void MigrationsAreAppliedInNumericOrder()
        {
            string folder = Path.Combine(ProgramRunner.BinDir, "SQLiteMigrations");
            // Range(2, 9) yields 2 through 10, so ten is the final version.
            var versions = Enumerable.Range(2, 9).ToList();
            try
            {
                // Each migration moves the version on by one, so only numeric order reaches 10.
                versions.ForEach(n => File.WriteAllText(Path.Combine(folder, n + ".sql"), $"UPDATE Meta SET Version = {n} WHERE Version = {n - 1};"));
                string workDir = ProgramRunner.NewTempDir();
                Assert.Equal(0, ProgramRunner.Run(Exe, "-command", "clear", "-applianceId", "A1", "-workdir", workDir).ExitCode);
                using (var storage = (SQLiteLocalStorage)OpenStorage(Path.Combine(workDir, "ComplianceMonitor"), "A1"))
                {
                    storage.SelfCheck();
                    // In name order 10.sql sorts before 2.sql and would run while the version is
                    // still below 9, matching no row, so the version would stop at 9.
                    Assert.Equal(10, storage.GetVersion());
                }
            }
            finally
            {
                // The migration files sit in the shared bin folder, so they are removed even when
                // an assertion fails, leaving later program runs unaffected.
                versions.ForEach(n => File.Delete(Path.Combine(folder, n + ".sql")));
            }
        }

        /// <summary>
        /// The cases are no command, an unknown command and no appliance id; each must exit with 1.
        /// </summary>
        [Theory]
        [InlineData("-applianceId A1")]
        [InlineData("-command unknown -applianceId A1")]
        [InlineData("-command clear")]
        public void MissingOrUnknownCommandOrApplianceIdExitsOne(string args)
        {
            string workDir = ProgramRunner.NewTempDir();
            var result = ProgramRunner.Run(Exe, args, "-workdir", workDir);
            Assert.Equal(1, result.ExitCode);
        }

        [Fact]
        public void CollectorReadsRegistryValuesAndReportsOnlyNewOrChangedOnes()
        {
            // A fresh key per run keeps values of earlier runs out of the first collection.
            string key = @"HKEY_CURRENT_USER\Software\SecurityTests\" + Guid.NewGuid().ToString("N");
            Registry.SetValue(key, "First", "1");
            // A string value and a DWORD; the collector returns both as text.
            Registry.SetValue(key, "Second", 2);
            // Missing has no registry value and is collected as an empty string.
            var rules = new[] { "First", "Second", "Missing" }
                .Select(name => new Rule { RuleId = Guid.NewGuid(), RuleName = name, CheckType = CheckType.Registry, CheckPattern = key + @"\" + name })
                .ToList();
            var collector = new ComplianceMonitorCollectorFactory(new DataMinerFactory()).CreateCollector(rules);

            var collected = collector.Collect();
            Assert.Equal(new[] { "1", "2", "" }, rules.Select(r => collected[r.RuleId]));
            // With no previous collection, every rule counts as a change, the empty one included.
            Assert.Equal(3, collector.GetChanges(null, collected, DateTime.UtcNow).Count);

            Registry.SetValue(key, "Second", 3);
            var timestamp = DateTime.UtcNow;
            // Only Second changed, and its change carries the timestamp passed in.
            var change = Assert.Single(collector.GetChanges(collected, collector.Collect(), timestamp));
            Assert.Equal(rules[1].RuleId, change.RuleId);
            Assert.Equal("3", change.Value);
            Assert.Equal(timestamp, change.Timestamp);
        }

        /// <summary>
        /// Opens the program's database with the shared key of its config, as Program does.
        /// </summary>
        public static ILocalStorage OpenStorage(string dbPath, string applianceId)
        {
            return SQLiteLocalStorage.InitDatabase(LogManager.GetCurrentClassLogger(), dbPath, TestSettings.SharedKey, applianceId);
        }
    }
}
