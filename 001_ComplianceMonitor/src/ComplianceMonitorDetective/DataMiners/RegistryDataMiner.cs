using Microsoft.Win32;

namespace ComplianceMonitorDetective.DataMiners
{
    /// <summary>
    /// The pattern is a full value path, e.g. HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Example\ValueName,
    /// whose last segment names the value. A missing key or value reads as an empty string.
    /// </summary>
    public class RegistryDataMiner : IDataMiner
    {
        public string Mine(string checkPattern)
        {
            int split = checkPattern.LastIndexOf('\\');
            object value = Registry.GetValue(checkPattern.Substring(0, split), checkPattern.Substring(split + 1), null);
            return value?.ToString() ?? string.Empty;
        }
    }
}
