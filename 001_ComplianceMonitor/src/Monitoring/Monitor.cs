/*
 * Runs one scan. It loads the stored benchmark, turns its rules into collector rules, collects
 * current values and diffs them against the stored previous values. It then authorizes, uploads
 * the differences and, on success, records them locally. When no rules are stored, or the backend
 * answers that the benchmark is outdated, it downloads the benchmark once through RetryMonitoring
 * and runs again with retry set, which blocks a second download. Uploads are retried up to five
 * times with growing, jittered delays while the result is Failed. MonitorAppliance returns 0 on
 * success, -1 when authorization is refused and 1 on other failures.
 */
using ComplianceMonitor.Mappers;
using ComplianceMonitor.Monitoring.Interfaces;
using ComplianceMonitorCommon;
using ComplianceMonitorCommunicator;
using ComplianceMonitorDetective;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ComplianceMonitor.Monitoring
{
    public class Monitor
    {

        /// <summary>
        /// The number of upload attempts in each SendTheChanges call.
        /// </summary>
        public const int MaximumRetries = 5;
        /// <summary>
        /// The back-off step in seconds between failed uploads, and also the exclusive upper bound
        /// of the random extra seconds.
        /// </summary>
        private const int baseDelaySeconds = 10;

        private readonly ILogger logger;
        private readonly IComplianceMonitorCommunicator complianceMonitorCommunicator;
        private readonly ILocalStorage storage;
        private readonly IComplianceMonitorCollectorFactory collectorFactory;
        private readonly IDelayer delayer;
        private readonly Random random;
        private readonly IMonitorAuthorizer authorizer;
        private readonly IMonitorBenchmarkWorker benchmarkWorker;

        public Monitor(ILocalStorage storage, IComplianceMonitorCommunicator complianceMonitorCommunicator, IComplianceMonitorCollectorFactory collectorFactory, IDelayer delayer, ILogger logger, IMonitorAuthorizer authorizer, IMonitorBenchmarkWorker benchmarkWorker)
        {
            this.complianceMonitorCommunicator = complianceMonitorCommunicator;
            this.storage = storage;
            random = new Random();
            this.collectorFactory = collectorFactory;
            this.delayer = delayer;
            this.logger = logger;
            this.authorizer = authorizer;
            this.benchmarkWorker = benchmarkWorker;
        }

        public Monitor(ILocalStorage storage, IComplianceMonitorCommunicator complianceMonitorCommunicator, IComplianceMonitorCollectorFactory collectorFactory, IDelayer delayer, IMonitorAuthorizer authorizer, IMonitorBenchmarkWorker benchmarkWorker)
            : this(storage, complianceMonitorCommunicator, collectorFactory, delayer, LogManager.GetCurrentClassLogger(), authorizer, benchmarkWorker)
        {
        }

        /// <summary>
        /// retry is true only on the call made from RetryMonitoring. It blocks a second benchmark
        /// download, so each scan downloads at most once.
        /// </summary>
        public int MonitorAppliance(string applianceId, string benchmarkType, bool retry = false)
        {
            logger.Debug($"Monitoring appliance {applianceId} with benchmark {benchmarkType}");
            //Load the benchmark from the storage
            var benchmark = benchmarkWorker.LoadBenchmarkFormStorage(benchmarkType);
            // A null benchmark leaves rules null and leads to the download path below. Enum.Parse
            // throws on an unknown check type and Guid.Parse on a non-GUID id, and that exception
            // leaves this method.
            var rules = benchmark?.CISBenchmarkRules.Select(x =>
            {
                Rule rule = new Rule();
                rule.CheckPattern = x.CheckPattern;
                rule.CheckType = (CheckType)Enum.Parse(typeof(CheckType), x.CheckType);
                rule.RuleId = Guid.Parse(x.Id);
                rule.RuleName = x.RuleName;
                return rule;
            }).ToList();
            // On the first pass, a missing or empty benchmark triggers a download and a new run.
            // On the retry pass it is an error that returns 1.
            if (rules == null || rules.Count == 0)
            {
                if (retry)
                {
                    logger.Error("No rules to collect the data");
                    return 1;
                }
                return RetryMonitoring(applianceId, benchmarkType);
            }

            //Collect data
            var collector = collectorFactory.CreateCollector(rules);
            var collectedData = collector.Collect();
            // This one timestamp tags every change and the upload; StoreTheDifferenceToResult
            // takes its own later time for local storage.
            DateTime timestamp = DateTime.UtcNow;
            //compare new data with old one
            var previous = storage.GetPrevious(benchmark.Id);
            // Previous values for this benchmark are keyed by rule GUID and compared with the
            // values just collected.
            var theDifferences = collector.GetChanges(previous, collectedData, timestamp);
            // Authorization runs after collecting and comparing. A refusal returns -1, unlike the
            // other failures, which return 1.
            if(!authorizer.AuthorizeAtTheBackend(applianceId))
            {
                logger.Error("Failed to authorize at the backend");
                return -1;
            }
            //Send the changed data to the server
            SendScanDataResult result = SendTheChanges(applianceId, benchmark.Id, theDifferences, timestamp);
            if (result == null)
            {
                logger.Error("Failed to send the changes to the backend, result is null");
                return 1;
            }
            switch (result.ResultType)
            {
                case SendScanDataResultType.Success:
                    // Local values are written only after the backend accepts them, so a failed
                    // upload leaves the stored previous values as they were.
                    StoreTheDifferenceToResult(benchmark.Id, theDifferences);
                    break;
                case SendScanDataResultType.BenchmarkUpdateRequired:
                    // On the first outdated-benchmark answer, download the benchmark and scan
                    // again. On the retry pass the answer is only logged and 1 is returned.
                    if (!retry)
                    {
                        return RetryMonitoring(applianceId, benchmarkType);
                    }
                    else
                    {
                        logger.Error("Retrieving of the benchmark required after retrieving");
                    }
                    
                    return 1;
                case SendScanDataResultType.Failed:
                    logger.Error("Failed to send the changes to the backend, response message is '{message}'", result.ErrorMessage);
                    return 1;
                default:
                    logger.Error("Unknown result type {result}", result.ResultType);
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// Downloads the benchmark through the worker and, if that returns 0, runs MonitorAppliance
        /// again with retry set. Any non-zero download result returns 1.
        /// </summary>
        public virtual int RetryMonitoring(string applianceId, string benchmarkType)
        {
            var getBenchmarkResult = benchmarkWorker.GetBenchmark(applianceId, benchmarkType);
            if (getBenchmarkResult != 0)
            {
                //if benchmark is not loaded, we cannot monitor the appliance
                logger.Error("Failed to get the benchmark from the backend");
                return 1;
            }
            return MonitorAppliance(applianceId, benchmarkType, true);
        }

        /// <summary>
        /// Makes up to MaximumRetries attempts and keeps retrying only while the result is Failed.
        /// A null result from the mapper ends the loop and is returned, for the caller's null
        /// check. An exception during an attempt leaves the previous result in place, so that
        /// attempt counts as Failed.
        /// </summary>
        public virtual SendScanDataResult SendTheChanges(string applianceId, string benchmarkId, List<TheChange> theDifferences, DateTime timestamp)
        {
            logger.Debug($"Sending the changes to the backend for appliance {applianceId} and benchmark {benchmarkId}");
            // Guid.Parse throws here if the stored benchmark id is not a GUID. That happens before
            // any attempt and is not caught in this method.
            var toSend =
                    new ComplianceMonitorCommunicator.DTOs.CMScanResultDto
                    {
                        ApplianceId = applianceId,
                        BenchmarkId = Guid.Parse(benchmarkId),
                        Rules = theDifferences.Select(d => d.ToDTO()).ToList(),
                        Timestamp = timestamp
                    };
            int retryingCount = 0;
            // Starting as Failed lets the loop make its first attempt.
            SendScanDataResult sendResult = new SendScanDataResult { ResultType = SendScanDataResultType.Failed };
            while (retryingCount < MaximumRetries && sendResult?.ResultType == SendScanDataResultType.Failed)
            {
                try
                {
                    retryingCount++;
                    sendResult = complianceMonitorCommunicator.SendConfigurationData(toSend).ToModel();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error while sending {diffCount} difference data to the server.", theDifferences.Count);
                }
                if (sendResult?.ResultType == SendScanDataResultType.Failed)
                {
                    // The delay in ms is 1000 × (attempt × 10 + a random 0–9). After attempt 1 it
                    // is 10–19 s, and after attempt 3 it is 30–39 s.
                    delayer.Delay(1000*(retryingCount * baseDelaySeconds + random.Next(baseDelaySeconds))) ;
                }
            }
            return sendResult;
        }

        /// <summary>
        /// Reloads the previous values and sorts the changes. A rule with a stored, different value
        /// is updated, an unseen rule is inserted, and a change equal to the stored value is only
        /// logged as an anomaly. Both storage calls run even when their dictionaries are empty. A
        /// RuleId that appears twice in theDifferences makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public virtual void StoreTheDifferenceToResult(string benchmarkId, List<TheChange> theDifferences)
        {
            logger.Debug($"Storing the differences to the storage for benchmark {benchmarkId}");
            var timestampt = DateTime.UtcNow;
            var previous = storage.GetPrevious(benchmarkId);
            Dictionary<Guid, string> toUpdate = new Dictionary<Guid, string>();
            Dictionary<Guid, string> toInsert = new Dictionary<Guid, string>();
            foreach (var difference in theDifferences)
            {
                if (previous.ContainsKey(difference.RuleId))
                {
                    if (difference.Value != previous[difference.RuleId])
                    {
                        toUpdate.Add(difference.RuleId, difference.Value);
                    }
                    else
                    {
                        logger.Debug($"Anomaly detected: ruleId={difference.RuleId}; PreviousValue={previous[difference.RuleId]}; currentValue={difference.Value}");
                    }
                }
                else
                {
                    toInsert.Add(difference.RuleId, difference.Value);
                }
            }
            storage.AddNewValues(toInsert, timestampt);
            storage.UpdateValues(toUpdate, timestampt);
        }
    }
}
