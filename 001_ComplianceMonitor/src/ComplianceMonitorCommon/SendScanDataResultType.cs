/*
 * Outcome of uploading scan changes; BenchmarkUpdateRequired makes Monitor download the benchmark
 * again, once.
 */
namespace ComplianceMonitorCommon
{
    public enum SendScanDataResultType
    {
        Success,
        Failed,
        BenchmarkUpdateRequired
    }
}
