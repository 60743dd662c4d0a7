using System.Configuration;
using System.IO;

namespace Security.Tests
{
    /// <summary>
    /// The SharedKey value of ComplianceMonitor.exe.config, as the program reads it.
    /// </summary>
    public static class TestSettings
    {
        public static string SharedKey
        {
            get
            {
                var config = ConfigurationManager.OpenExeConfiguration(Path.Combine(ProgramRunner.BinDir, ComplianceMonitorTests.Exe));
                var section = (ClientSettingsSection)config.GetSection("userSettings/ComplianceMonitor.Properties.Settings");
                return section.Settings.Get("SharedKey").Value.ValueXml.InnerText;
            }
        }
    }
}
