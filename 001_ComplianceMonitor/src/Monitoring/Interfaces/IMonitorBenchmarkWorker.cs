/*
 * Downloads a benchmark for an appliance, returning 0 on success, and reads stored benchmarks
 * back.
 */
using ComplianceMonitorCommunicator.DTOs;

namespace ComplianceMonitor.Monitoring.Interfaces
{
	public interface IMonitorBenchmarkWorker
	{
		int GetBenchmark(string applianceId, string benchmarkType);

		CISBenchmarkDataCollectionDto LoadBenchmarkFormStorage(string benchmarkType);
	}
}
