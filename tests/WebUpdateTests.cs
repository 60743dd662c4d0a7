using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Web updates from stubs/UpdateServer, which stubs/UpdateServer/setup.sh has made this machine
    /// trust as download.updates.example.
    /// </summary>
    public class WebUpdateTests
    {
        [Fact]
        public void AWebUpdateIsDownloadedCheckedAndRun()
        {
            using (var server = new UpdateServer())
            using (var install = new UpdaterInstall("dev-42"))
            {
                server.Publish("updates/inspector", "2026.09.01.01", matching: true);
                RequestWebUpdate(install);
                Assert.Equal("updated", File.ReadAllText(Path.Combine(install.Updater, "marker.txt")).Trim());
                Assert.Contains("installing update 2026.09.01.01", install.Read(install.UpdateLog));
                Assert.False(File.Exists(Path.Combine(install.Updater, "DiscoveryAgentUpdate.zip")));
                Assert.False(File.Exists(Path.Combine(install.Updater, "updating.txt")));
                Assert.Contains(server.Output, l => l.StartsWith("GET /updates/inspector/DiscoveryAgentUpdate.zip?id=DEV-42&src=us&random="));
            }
        }

        [Fact]
        public void TheDeviceIdSwitchOverridesMainCfg()
        {
            using (var server = new UpdateServer())
            using (var install = new UpdaterInstall("dev-42"))
            {
                server.Publish("updates/inspector", "2026.09.01.01", matching: true);
                RequestWebUpdate(install, "-deviceid over-7");
                Assert.Contains(server.Output, l => l.StartsWith("GET /updates/inspector/DiscoveryAgentUpdate.zip?id=OVER-7&src=us&random="));
                Assert.Contains(server.Output, l => l.StartsWith("GET /updates/inspector/DiscoveryAgentUpdate.hmacsha512?id=OVER-7&src=us&random="));
            }
        }

        [Fact]
        public void AChecksumThatDoesNotMatchStopsTheUpdate()
        {
            using (var server = new UpdateServer())
            using (var install = new UpdaterInstall())
            {
                server.Publish("updates/inspector", "2026.09.01.01", matching: false);
                RequestWebUpdate(install);
                Assert.Contains("Update Failed. Chksums do not match.", install.Read(install.UpdateLog));
                Assert.DoesNotContain("Running update script...", install.Read(install.UpdateLog));
                Assert.False(File.Exists(Path.Combine(install.Updater, "marker.txt")));
            }
        }

        [Fact]
        public void UseBetaFetchesFromTheBetaRoot()
        {
            using (var server = new UpdateServer())
            using (var install = new UpdaterInstall())
            {
                server.Publish("beta", "2026.09.02.01", matching: true);
                File.WriteAllText(Path.Combine(install.Bin, "usebeta.txt"), "");
                RequestWebUpdate(install);
                Assert.Contains("installing update 2026.09.02.01", install.Read(install.UpdateLog));
                Assert.Contains(server.Output, l => l.StartsWith("GET /beta/DiscoveryAgentUpdate.zip?"));
                Assert.Contains(server.Output, l => l.StartsWith("GET /beta/DiscoveryAgentUpdate.hmacsha512?"));
            }
        }

        /// <summary>
        /// Writes updating.txt, starts the updater and waits until it has handled the request.
        /// </summary>
        private static void RequestWebUpdate(UpdaterInstall install, string args = "")
        {
            File.WriteAllText(Path.Combine(install.Updater, "updating.txt"), "web");
            install.Start(args);
            Assert.True(ProgramRunner.WaitFor(() => install.Read(install.UpdateLog).Contains("Removing request file..."), 90), install.Read(install.UpdateLog));
        }

        private sealed class UpdateServer : IDisposable
        {
            private readonly string folder = ProgramRunner.NewTempDir();
            private readonly StandIn server;

            public UpdateServer()
            {
                server = new StandIn("dotnet", $"\"{Path.Combine(StandIn.BuildOutput("stubs/UpdateServer", "net10.0"), "UpdateServer.dll")}\" \"{folder}\"", "listening");
            }

            public List<string> Output => server.Output;

            /// <summary>
            /// Puts an update zip and its checksum file under the root, the checksum made as the
            /// updater makes it (HMAC-SHA512 with the empty key) or a wrong one.
            /// </summary>
            public void Publish(string root, string version, bool matching)
            {
                string zip = Path.Combine(folder, root, "DiscoveryAgentUpdate.zip");
                UpdaterInstall.WriteUpdateZip(zip, version);
                string checksum;
                using (var hmac = new HMACSHA512(new byte[0]))
                {
                    checksum = BitConverter.ToString(hmac.ComputeHash(File.ReadAllBytes(zip))).Replace("-", "").ToLowerInvariant();
                }
                File.WriteAllText(Path.Combine(folder, root, "DiscoveryAgentUpdate.hmacsha512"), $"2020.01.01.01 {new string('0', 128)}\n{version} {(matching ? checksum : new string('a', 128))}\n");
            }

            public void Dispose() => server.Dispose();
        }
    }
}
