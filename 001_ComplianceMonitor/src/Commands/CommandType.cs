/*
 * Names the supported commands, with None as the default value.
 */
namespace ComplianceMonitor.Commands
{
    public enum CommandType
    {
        None,
        Scan,
        Clear,
        GetBenchmark
    }
}
