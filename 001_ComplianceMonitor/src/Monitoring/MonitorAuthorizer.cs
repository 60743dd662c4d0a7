/*
 * Asks the backend through IComplianceMonitorCommunicator whether an appliance is authorized,
 * retrying failed calls with a growing delay. An UnauthorizedAccessException ends the attempt at
 * once with false. Any other exception is logged, waited out through IDelayer and retried, up to
 * MaximumRetries attempts, before it is rethrown.
 */
using ComplianceMonitor.Monitoring.Interfaces;
using ComplianceMonitorCommunicator;
using NLog;
using System;

namespace ComplianceMonitor.Monitoring
{
    public class MonitorAuthorizer : IMonitorAuthorizer
    {
        public const int MaximumRetries = 5;
        private const int baseDelaySeconds = 10;

        private readonly ILogger logger;
        private readonly IComplianceMonitorCommunicator complianceMonitorCommunicator;
        private readonly IDelayer delayer;
        private readonly Random random;

        public MonitorAuthorizer(IComplianceMonitorCommunicator complianceMonitorCommunicator, IDelayer delayer, ILogger logger)
        {
            this.complianceMonitorCommunicator = complianceMonitorCommunicator;
            this.delayer = delayer;
            this.logger = logger;
            random = new Random();
        }

        public bool AuthorizeAtTheBackend(string applianceId)
        {
            logger.Debug($"Authorizing appliance {applianceId} at the backend");

            for (int i = 1; i <= MaximumRetries; i++)
            {
                try
                {
                    // The communicator's answer is returned as is, so a false from the backend is
                    // not retried.
                    return complianceMonitorCommunicator.Authorize(applianceId);
                }
                catch (UnauthorizedAccessException ex)
                {
                    logger.Error(ex, "Error while trying to Authorize appliance {id}", applianceId);
                    return false;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Unexpected error while Authorizing!");
                    // Increasing delay time in each iteration
                    delayer.Delay(1000 * (i * baseDelaySeconds + random.Next(baseDelaySeconds)));
                    // Attempt i waits i*10 seconds plus 0 to 9 random seconds: 10 to 19 s after
                    // the first failure and 50 to 59 s after the fifth. The wait comes before this
                    // check, so the fifth failure also waits before the exception is rethrown.
                    if (i == MaximumRetries)
                    {
                        throw ex;
                    }
                }
            }

            return false;
        }
    }
}
