using System.Configuration;
using System.Diagnostics;
using System.IO;

namespace Security.Tests
{
    /// <summary>
    /// The SharedKey value of ComplianceMonitor.exe.config, as the program reads it.
    /// </summary>
    public static class TestSettings
    {
        private static string ConfigPath => Path.Combine(ProgramRunner.BinDir, ComplianceMonitorTests.Exe + ".config");

        public static string SharedKey
        {
            get
            {
                var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = ConfigPath }, ConfigurationUserLevel.None);
                var section = (ClientSettingsSection)config.GetSection("userSettings/ComplianceMonitor.Properties.Settings");
                return section.Settings.Get("SharedKey").Value.ValueXml.InnerText;
            }
        }

        /// <summary>
        /// Puts the key into the program's config in EncryptionUtil's form.
        /// </summary>
        public static void UseSharedKey(string plainKey)
        {
            string encrypted = Encrypt(plainKey);
            string config = File.ReadAllText(ConfigPath);
            File.WriteAllText(ConfigPath, config.Replace("<value>" + SharedKey + "</value>", "<value>" + encrypted + "</value>"));
        }

        /// <summary>
        /// The text in EncryptionUtil's form, made with openssl as the README shows.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            var openssl = Process.Start(new ProcessStartInfo("openssl", "enc -aes-256-cbc -a -A -K 5d2a8f4c0b7e13c6a91f3e72d4b8065c1fa3e9d27b64c08e53f1a6d9b2c4e870 -iv 3c91e5a07d2f64b8e1a0c4f9726d3b58")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            openssl.StandardInput.Write(plainText);
            openssl.StandardInput.Close();
            string encrypted = openssl.StandardOutput.ReadToEnd().Trim();
            openssl.WaitForExit();
            return encrypted;
        }
    }
}
