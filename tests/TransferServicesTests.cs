using NetworkDetectiveInspector.AbdsAgentTransfer;
using NetworkDetectiveInspector.AwsScanByIpTransferService;
using NetworkDetectiveInspector.InDocService;
using NetworkDetectiveInspector.ReporterTransferService;
using System;
using System.IO;
using System.ServiceModel;
using System.Text;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The generated clients against stubs/TransferServices, started under Mono as the README shows.
    /// </summary>
    public class TransferServicesTests : IClassFixture<TransferServicesTests.Host>
    {
        private readonly Host host;

        public TransferServicesTests(Host host)
        {
            this.host = host;
        }

        [Fact]
        public void PutIndocDataStoresTheContents()
        {
            var client = new IndocServiceClient(Host.Binding, host.Address("IndocService"));
            string account = "acct-1", file = "inventory.xml", site = "Main Office";
            byte[] contents = Encoding.UTF8.GetBytes("<inventory/>");

            client.PutIndocData(ref account, ref file, ref site, ref contents);

            Assert.Equal("<inventory/>", Encoding.UTF8.GetString(contents));
            Assert.Equal("<inventory/>", File.ReadAllText(Path.Combine(host.Folder, "indoc", "acct-1", "Main Office", "inventory.xml")));
        }

        [Fact]
        public void GetAbdsAgentGivesThePlatformsStoredAgent()
        {
            Directory.CreateDirectory(Path.Combine(host.Folder, "agents", "linux-x64"));
            File.WriteAllBytes(Path.Combine(host.Folder, "agents", "linux-x64", "abds-agent.tar.gz"), new byte[] { 1, 2, 3, 4 });
            var client = new AbdsAgentTransferClient(Host.Binding, host.Address("AbdsAgentTransfer"));
            string appliance = "A1", fileName = null, platform = "linux-x64";
            byte[] bytes = null;

            client.GetAbdsAgent(ref appliance, ref fileName, ref platform, ref bytes);

            Assert.Equal("abds-agent.tar.gz", fileName);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, bytes);
            platform = "sparc";
            Assert.Throws<FaultException>(() => client.GetAbdsAgent(ref appliance, ref fileName, ref platform, ref bytes));
        }

        [Fact]
        public void AnAwsScanPutComesBackUnchanged()
        {
            var client = new AwsScanByIpTransferServiceClient(Host.Binding, host.Address("AwsScanByIpTransferService"));
            string guid = Guid.NewGuid().ToString(), ip = "10.1.2.3";
            byte[][] contents = { new byte[] { 9, 8 }, new byte[0], Encoding.UTF8.GetBytes("ports: 22, 443") };

            client.PutAwsScan(ref guid, ref ip, ref contents);
            byte[][] read = null;
            client.GetAwsScan(ref guid, ref ip, ref read);

            Assert.Equal(new[] { new byte[] { 9, 8 }, new byte[0], Encoding.UTF8.GetBytes("ports: 22, 443") }, read);
        }

        [Fact]
        public void ReporterTransferGetsAndStoresReportsAndIndocFiles()
        {
            var client = new ReporterTransferClient(Host.Binding, host.Address("ReporterTransfer"));
            string cipher = "c", domain = "d", key = "report-key", pwd = "p", user = "u", site = "Site A", set = "Q3";
            Directory.CreateDirectory(Path.Combine(host.Folder, "files"));
            File.WriteAllText(Path.Combine(host.Folder, "files", key), "template");
            byte[] contents = null;

            client.GetFile(ref cipher, ref domain, ref key, ref pwd, ref user, ref contents);
            Assert.Equal("template", Encoding.UTF8.GetString(contents));

            var reports = new[] { new GeneratedReport { ReportFileName = "risk.pdf", ReportBytes = new byte[] { 5 }, Locale = "de-DE" } };
            client.PutGeneratedReports(ref cipher, ref domain, ref reports, ref key, ref pwd, ref site, ref user, ref contents);
            client.PutGeneratedReportsWithLocale(ref cipher, ref domain, ref reports, ref key, ref pwd, ref site, ref user, ref contents);
            Assert.Equal(new byte[] { 5 }, File.ReadAllBytes(Path.Combine(host.Folder, "reports", site, "risk.pdf")));
            Assert.Equal(new byte[] { 5 }, File.ReadAllBytes(Path.Combine(host.Folder, "reports", site, "de-DE", "risk.pdf")));

            var files = new[] { new IndocFile { FileName = "a.xml", FileBytes = new byte[] { 7 } } };
            client.PutIndocFiles(ref cipher, ref domain, ref files, ref key, ref pwd, ref set, ref site, ref user, ref contents);
            client.PutClientViewReportSet(ref cipher, ref domain, ref files, ref key, ref pwd, ref set, ref site, ref user, ref contents);
            Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(Path.Combine(host.Folder, "indocfiles", site, set, "a.xml")));
            Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(Path.Combine(host.Folder, "clientview", site, set, "a.xml")));

            key = "missing";
            Assert.Throws<FaultException>(() => client.GetFile(ref cipher, ref domain, ref key, ref pwd, ref user, ref contents));
        }

        public sealed class Host : IDisposable
        {
            public static BasicHttpBinding Binding => new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };

            private readonly int port = StandIn.FreePort();
            private readonly StandIn stub;

            public string Folder { get; } = ProgramRunner.NewTempDir();

            public Host()
            {
                string exe = Path.Combine(StandIn.BuildOutput("stubs/TransferServices", "net48"), "TransferServices.exe");
                stub = new StandIn("mono", $"\"{exe}\" \"{Folder}\" {port}", "listening");
            }

            public EndpointAddress Address(string service) => new EndpointAddress($"http://127.0.0.1:{port}/{service}.svc");

            public void Dispose() => stub.Dispose();
        }
    }
}
