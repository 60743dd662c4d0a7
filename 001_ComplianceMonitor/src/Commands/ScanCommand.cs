/*
 * Runs one compliance scan of an appliance. After the storage self-check it builds a collector
 * factory and a Monitor from the injected storage, communicator, authorizer, benchmark worker and
 * delayer, then returns MonitorAppliance's code. Any exception is logged and becomes -1, including
 * parse errors for malformed benchmark rules raised inside the monitor.
 */
using ComplianceMonitor.Monitoring;
using ComplianceMonitor.Monitoring.Interfaces;
using ComplianceMonitorCommunicator;
using ComplianceMonitorDetective;
using ComplianceMonitorDetective.DataMiners;
using NLog;
using System;

namespace ComplianceMonitor.Commands
{
    public class ScanCommand : ICommand
    {
        private readonly ILocalStorage localStorage;
        private readonly ILogger logger;
        private readonly IComplianceMonitorCommunicator complianceMonitorCommunicator;
        private readonly string benchmarkType;
        private readonly string applianceId;
		private readonly IMonitorAuthorizer authorizer;
        private readonly IMonitorBenchmarkWorker benchmarkWorker;
        private readonly IDelayer delayer;

		public ScanCommand(ILocalStorage localStorage, ILogger logger, IComplianceMonitorCommunicator complianceMonitorCommunicator, string benchmarkType, string applianceId, IMonitorAuthorizer authorizer, IMonitorBenchmarkWorker benchmarkWorker, IDelayer delayer)
        {
            this.localStorage = localStorage;
            this.logger = logger;
            this.complianceMonitorCommunicator = complianceMonitorCommunicator;
            this.benchmarkType = benchmarkType;
            this.applianceId = applianceId;
            this.authorizer = authorizer;
            this.benchmarkWorker = benchmarkWorker;
            this.delayer = delayer;
        }

        public int Execute()
        {
            // Monitor also returns -1 when backend authorization is refused, so -1 alone does not
            // tell an exception apart from a refused authorization.
            int resultValue = -1;
            logger.Debug($"Scan started at {DateTime.UtcNow}");
            try
            {
                localStorage.SelfCheck();

                // The collector factory is created here rather than injected, so each Execute uses
                // a new DataMinerFactory.
                var collectorFactory = new ComplianceMonitorCollectorFactory(new DataMinerFactory());
                
                // This constructor takes no logger, so Monitor logs through NLog's logger for its
                // own class, not through the command's logger.
                Monitor monitor = new Monitor(localStorage, complianceMonitorCommunicator, collectorFactory, delayer, authorizer, benchmarkWorker);
                resultValue = monitor.MonitorAppliance(applianceId, benchmarkType);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unexpected error at scan command!");
            }
            finally
            {
                logger.Debug($"Scan ended {(resultValue == 0 ? "with" : "without")} success at {DateTime.UtcNow}");
            }
            return resultValue;
        }
    }
}
