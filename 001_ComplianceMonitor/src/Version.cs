/*
 * Holds the version string that Program prints for the -v argument.
 */
namespace ComplianceMonitor
{
    public static class Version
    {
        public static string version = "2026.07.10.01";
    }
}
