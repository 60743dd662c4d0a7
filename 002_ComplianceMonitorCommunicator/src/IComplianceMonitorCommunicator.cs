/*
 * Contract for the server link: fetch a benchmark by type and current id, post scan results, and
 * authorize an appliance.
 */
using ComplianceMonitorCommunicator.DTOs;

namespace ComplianceMonitorCommunicator
{
    public interface IComplianceMonitorCommunicator
    {
        CISBenchmarkDataCollectionDto GetBenchmark(string benchmarkType, string currentBenchmarkId);

        SendScanDataResultDto SendConfigurationData(CMScanResultDto configurationData);

        bool Authorize(string applianceId);
    }
}
