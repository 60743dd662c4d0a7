using Microsoft.Win32;
using NetworkDetectiveInspector.Flags;
using NetworkDetectiveInspector.RobotParameters;
using NetworkDetectiveInspector.Service.ConnectorTransfer;
using NetworkDetectiveInspector.Service.GlueScanTransfer;
using NetworkDetectiveInspector.SignedFileValidator;
using NetworkDetectiveInspector.SignedFileValidator.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Xunit;

namespace Security.Tests
{
    public class InspectorTests
    {
        [Fact]
        public void JsonFlagsGiveOneDictionaryPerObject()
        {
            string json = TestSettings.Encrypt("[{\"-scan\":\"full\",\"-targets\":[\"a\",\"b\"]},{\"-cmo\":{\"-benchmarkType\":\"Windows11\",\"-level\":1}}]");
            var parser = new JsonParser();

            var flags = parser.ParseFlags("-other x -json " + json);

            Assert.Equal(2, flags.Count);
            Assert.Equal("[\"a\",\"b\"]", flags[0]["-targets"]);
            Assert.Equal("-benchmarkType Windows11 -level 1", flags[1]["-cmo"]);
            Assert.Equal(new[] { "-scan full -targets [\"a\",\"b\"]", "-cmo -benchmarkType Windows11 -level 1" }, parser.DictsToString(flags));

            Assert.Empty(Assert.Single(parser.ParseFlags("-other x")));
        }

        [Fact]
        public void ASignatureIsValidOnlyWhenIssuerAndSubjectBothMatch()
        {
            var helper = new SignedFileHelper();
            var valid = new Dictionary<string, string> { { "DigiCert, Inc.", "Pridavex Holdings Inc" } };

            Assert.True(helper.ValidateSignedFile(new X509CertificateData { Issuer = "DigiCert, Inc.", Subject = "Pridavex Holdings Inc" }, valid));
            Assert.False(helper.ValidateSignedFile(new X509CertificateData { Issuer = "DigiCert, Inc.", Subject = "Other Inc" }, valid));
            Assert.False(helper.ValidateSignedFile(new X509CertificateData { Issuer = "Other CA", Subject = "Pridavex Holdings Inc" }, valid));
            Assert.False(helper.ValidateSignedFile(new X509CertificateData { Issuer = "digicert, inc.", Subject = "Pridavex Holdings Inc" }, valid));
            Assert.False(helper.ValidateSignedFile((X509CertificateData)null, valid));
            Assert.False(helper.ValidateSignedFile(new X509CertificateData { Issuer = "DigiCert, Inc.", Subject = "Pridavex Holdings Inc" }, new Dictionary<string, string>()));
        }

        [Fact]
        public void TheOrganisationIsReadFromQuotedAndUnquotedNames()
        {
            var data = new X509CertificateData();
            Assert.Equal("DigiCert, Inc.", data.GetCertOrgValue("CN=DigiCert EV Code Signing CA, O=\"DigiCert, Inc.\", C=US"));
            Assert.Equal("Pridavex Holdings Inc", data.GetCertOrgValue("CN=Pridavex, O=Pridavex Holdings Inc, L=Austin, C=US"));
            Assert.Equal("", data.GetCertOrgValue("CN=No Organisation"));
            Assert.Equal("", data.GetCertOrgValue(""));
        }

        [Fact]
        public void AnUnsignedFileIsNotValidForTheAgent()
        {
            string file = Path.Combine(ProgramRunner.NewTempDir(), "agent.exe");
            File.Copy(Path.Combine(ProgramRunner.BinDir, "NetworkDetectiveInspector.dll"), file);
            Assert.False(new SignedFileHelper(new X509CertificateProvider()).ValidateSignedFileForAgent(file));
        }

        [Fact]
        public void EditionIdIsReadFromTheRegistry()
        {
            const string path = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(path))
            {
                key.DeleteValue("EditionID", false);
                Assert.Equal("UNKNOWN", RobotParametersHelper.GetEditionID(RegistryView.Registry64));
                key.SetValue("EditionID", "Professional");
                try
                {
                    Assert.Equal("Professional", RobotParametersHelper.GetEditionID(RegistryView.Registry64));
                }
                finally
                {
                    key.DeleteValue("EditionID", false);
                }
            }
            Assert.Throws<ArgumentException>(() => RobotParametersHelper.GetEditionID(RegistryView.Default));
        }

        [Fact]
        public void RobotParametersLogWmiErrorsAndStayEmpty()
        {
            string folder = ProgramRunner.NewTempDir();
            var helper = new RobotParametersHelper(new Utility.Log(folder, "robot.log"));

            helper.GetRobotParameterData();

            Assert.Equal(new[] { "", "", "", "" }, new[] { helper.osVersion, helper.osConfig, helper.osEditionId, helper.psVersion });
            string log = File.ReadAllText(Path.Combine(folder, "robot.log"));
            Assert.Contains("Error getting OS Version: ", log);
            Assert.Contains("Error getting OS Configuration: ", log);
            Assert.Equal("unknown", RobotParametersHelper.GetPowerShellVersion());
        }

        [Fact]
        public void TransferFactoriesGiveChannelsToTheirServices()
        {
            var glue = (IClientChannel)new GlueScanTransferFactory().Create("scan.example:8443");
            Assert.Equal("https://scan.example:8443/remotewcf/GlueScanTransfer.svc", glue.RemoteAddress.Uri.ToString());
            var connector = (IClientChannel)new ConnectorTransferFactory().Create("scan.example");
            Assert.Equal("https://scan.example/remotewcf/ConnectorTransfer.svc", connector.RemoteAddress.Uri.ToString());
        }
    }
}
