using System.IO;
using Xunit;

namespace Security.Tests
{
    public class UpdaterTests
    {
        [Fact]
        public void VersionSwitchPrintsTheVersion()
        {
            using (var install = new UpdaterInstall())
            {
                var result = ProgramRunner.Run(Path.Combine(install.Updater, "DiscoveryAgentUpdater.exe"), "-v");
                Assert.Equal("2026.07.11.01", result.Output.Trim());
            }
        }

        [Fact]
        public void AManualUpdateIsExtractedRunAndRemoved()
        {
            using (var install = new UpdaterInstall())
            {
                string request = Path.Combine(install.Updater, "manual-update", "DiscoveryAgentUpdate.zip");
                UpdaterInstall.WriteUpdateZip(request, "2026.08.01.01");
                install.Start();

                Assert.True(ProgramRunner.WaitFor(() => install.Read(install.UpdateLog).Contains("Done."), 90), install.Read(install.UpdateLog));
                Assert.Equal("updated", File.ReadAllText(Path.Combine(install.Updater, "marker.txt")).Trim());
                Assert.True(File.Exists(Path.Combine(install.Updater, "tmp", "update", "version.txt")));
                Assert.Contains("installing update 2026.08.01.01", install.Read(install.UpdateLog));
                Assert.False(File.Exists(request));
                Assert.False(File.Exists(Path.Combine(install.Updater, "DiscoveryAgentUpdate.zip")));
            }
        }

        [Fact]
        public void ARestartRequestIsConsumedAndItsResultsLogged()
        {
            using (var install = new UpdaterInstall())
            {
                string request = Path.Combine(install.Updater, "restartnda.txt");
                File.WriteAllText(request, "Agent Service");
                install.Start();

                Assert.True(ProgramRunner.WaitFor(() => Results(install.Read(install.UpdateLog)) == 2, 30), install.Read(install.UpdateLog));
                string log = install.Read(install.UpdateLog);
                Assert.Contains("Service Name: Agent Service", log);
                Assert.True(log.IndexOf("Stopping service...") < log.IndexOf("Starting service..."));
                Assert.False(File.Exists(request));
            }
        }

        private static int Results(string log) => log.Split(new[] { "Result: " }, System.StringSplitOptions.None).Length - 1;

        [Fact]
        public void ProxySettingsAreLoggedAndEnabledOnlyWithANumericPort()
        {
            using (var install = new UpdaterInstall())
            {
                string epwd = TestSettings.Encrypt("proxy-secret");
                File.WriteAllText(Path.Combine(install.Bin, "proxy.settings"), $"host=proxy.example\nport=3128\nuser=bob\nepwd={epwd}\n");
                install.Start();
                Assert.True(ProgramRunner.WaitFor(() => install.Read(install.MainLog).Contains("Proxy enabled."), 30), install.Read(install.MainLog));
                Assert.Contains("  Host: proxy.example", install.Read(install.MainLog));
                Assert.Contains("  Port: 3128", install.Read(install.MainLog));
                Assert.Contains("Creating credentials with user 'bob'...", install.Read(install.MainLog));
                install.Stop();

                File.WriteAllText(Path.Combine(install.Bin, "proxy.settings"), "host=proxy.example\nport=http\n");
                install.Start();
                Assert.True(ProgramRunner.WaitFor(() => install.Read(install.MainLog).Contains("Proxy not being enabled."), 30), install.Read(install.MainLog));
                Assert.DoesNotContain("Proxy enabled.", install.Read(install.MainLog));
            }
        }

        [Fact]
        public void StoppingTheServiceEndsTheProcess()
        {
            using (var install = new UpdaterInstall())
            {
                install.Start();
                Assert.True(ProgramRunner.WaitFor(() => install.Read(install.MainLog).Contains("Checking for proxy settings file..."), 30));
                Assert.True(install.Running);
                install.Stop();
                Assert.False(install.Running);
            }
        }
    }
}
