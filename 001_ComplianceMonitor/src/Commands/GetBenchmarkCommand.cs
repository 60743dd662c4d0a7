/*
 * Downloads and stores the benchmark for one appliance and benchmark type. It does this by running
 * a MonitorBenchmarkWorker built from the command's storage, communicator and authorizer. Execute
 * returns the worker's result code, or -1 when anything throws, including the storage self-check.
 */
using ComplianceMonitor.Monitoring;
using ComplianceMonitor.Monitoring.Interfaces;
using ComplianceMonitorCommunicator;
using NLog;
using System;

namespace ComplianceMonitor.Commands
{
    public class GetBenchmarkCommand : ICommand
    {
        private readonly ILocalStorage localStorage;
        private readonly ILogger logger;
        private readonly IComplianceMonitorCommunicator complianceMonitorCommunicator;
        private readonly string benchmarkType;
        private readonly string applianceId;
		private readonly IMonitorAuthorizer authorizer;

		public GetBenchmarkCommand(ILocalStorage localStorage, ILogger logger, IComplianceMonitorCommunicator complianceMonitorCommunicator, string benchmarkType, string applianceId, IMonitorAuthorizer authorizer)
        {
            this.localStorage = localStorage;
            this.logger = logger;
            this.complianceMonitorCommunicator = complianceMonitorCommunicator;
            this.benchmarkType = benchmarkType;
            this.applianceId = applianceId;
            this.authorizer = authorizer;
        }
        public int Execute()
        {
            // Stays -1 if an exception is thrown before the worker returns, so the finally block
            // logs "without" success and the caller gets -1.
            int resultValue = -1;
            logger.Debug($"Get benchmark started at {DateTime.UtcNow}");
            try
            {
                // Runs before any backend call, so a failing storage check stops the download and
                // yields -1.
                localStorage.SelfCheck();
                // A new worker is built on every Execute, sharing this command's communicator and
                // authorizer.
                MonitorBenchmarkWorker benchmarkWorker = new MonitorBenchmarkWorker(complianceMonitorCommunicator, localStorage, new TaskDelayer(), logger, authorizer);
                resultValue = benchmarkWorker.GetBenchmark(applianceId, benchmarkType);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unexpected error at Get benchmark command!");
            }
            finally
            {
                logger.Debug($"Get benchmark ended {(resultValue == 0 ? "with" : "without")} success at {DateTime.UtcNow}");
            }
            return resultValue;
        }
    }
}
