/*
 * Fetches a benchmark from the backend and replaces the local copy in ILocalStorage with it.
 * GetBenchmark first authorizes the appliance through IMonitorAuthorizer. GetBenchmarkFromExternal
 * then looks up the stored benchmark id for the type and calls the communicator, using the same
 * retry and delay scheme as MonitorAuthorizer. SaveBenchmark removes the old benchmark of that
 * type before storing the new one and its rules, and LoadBenchmarkFormStorage reads a stored
 * benchmark back into a DTO.
 */
using ComplianceMonitor.Monitoring.Interfaces;
using ComplianceMonitor.Mappers;
using ComplianceMonitorCommunicator;
using ComplianceMonitorCommunicator.DTOs;
using ComplianceMonitor.Models;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ComplianceMonitor.Monitoring
{
    public class MonitorBenchmarkWorker : IMonitorBenchmarkWorker
    {
        public const int MaximumRetries = 5;
        private const int baseDelaySeconds = 10;

        private readonly ILogger logger;
        private readonly IComplianceMonitorCommunicator complianceMonitorCommunicator;
        private readonly ILocalStorage storage;
        private readonly IDelayer delayer;
        private readonly IMonitorAuthorizer authorizer;
        private readonly Random random;

        public MonitorBenchmarkWorker(IComplianceMonitorCommunicator complianceMonitorCommunicator, ILocalStorage storage, IDelayer delayer, ILogger logger, IMonitorAuthorizer authorizer)
        {
            this.complianceMonitorCommunicator = complianceMonitorCommunicator;
            this.storage = storage;
            this.delayer = delayer;
            this.logger = logger;
            random = new Random();
            this.authorizer = authorizer;
        }

        /// <summary>
        /// Returns -1 only when authorization is refused and 0 otherwise, even when the backend
        /// returned null and nothing was saved. Exceptions rethrown by the authorizer or by
        /// GetBenchmarkFromExternal reach the caller.
        /// </summary>
        public int GetBenchmark(string applianceId, string benchmarkType)
        {
            if (!authorizer.AuthorizeAtTheBackend(applianceId))
            {
                logger.Error("Failed to authorize at the backend");
                return -1;
            }

            //Establish the DTO
            var benchmarkDto = GetBenchmarkFromExternal(benchmarkType);

            if (benchmarkDto != null)
            {
                logger.Debug($"Benchmark {benchmarkDto.Type} loaded from the backend");
                //Data is transferred to local storage
                SaveBenchmark(benchmarkDto);
            }

            return 0;
        }

        public virtual CISBenchmarkDataCollectionDto GetBenchmarkFromExternal(string benchmarkType)
        {
            logger.Debug($"Getting benchmark {benchmarkType} from the backend");
            // The id comes from local storage. It is null when no benchmark of this type has been
            // saved yet or when the lookup logged an error, and it is passed to the backend
            // unchanged.
            string benchmarkId = storage.GetBenchmarkId(benchmarkType);

            for (int i = 1; i <= MaximumRetries; i++)
            {
                try
                {
                    var benchmarkDto = complianceMonitorCommunicator.GetBenchmark(benchmarkType, benchmarkId);
                    return benchmarkDto;
                }
                catch (KeyNotFoundException ex)
                {
                    // A benchmark missing on the server is not retried: the exception is rethrown
                    // on the first attempt.
                    logger.Error(ex, "Did not find the `{id}` benchmark on the server", benchmarkId);
                    throw ex;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error while getting the `{type}` Benchmark type.", benchmarkType);
                    // Increasing delay time in each iteration
                    delayer.Delay(1000 * (i * baseDelaySeconds + random.Next(baseDelaySeconds)));
                    // Other errors wait i*10 s plus up to 9 random seconds, 10 to 19 s on the
                    // first failure and 50 to 59 s on the fifth, and the exception is rethrown
                    // after the fifth attempt.
                    if (i == MaximumRetries)
                    {
                        throw ex;
                    }
                }
            }

            return null;
        }

        public virtual void SaveBenchmark(CISBenchmarkDataCollectionDto benchmark)
        {
            if(benchmark == null)
            {
                logger.Warn("Save Benchmark is null");
                return;
            }
            // The lookup is by type, so the previous benchmark of this type is removed together
            // with its rules and collected values, even when its id differs from the new one.
            var benchmarkModel = storage.GetBenchmark(benchmark.Type);
            if(benchmarkModel != null)
            {
                storage.RemoveBenchmark(benchmarkModel.BenchmarkId);
            }
            else
            {
                logger.Warn("Benchmark model is null");
            }

            // Rules are mapped and stored only when the Benchmark row was inserted. SaveRules logs
            // its own errors and does not rethrow them.
            if (storage.SaveNewBenchmark(benchmark.Id, benchmark.Type))
            {
                var rules = benchmark.CISBenchmarkRules.Select(x => Mappers.CollectedDataMapper.ToRuleModel(x, benchmark.Id)).ToList();
                storage.SaveRules(rules);
            }
        }

        public CISBenchmarkDataCollectionDto LoadBenchmarkFormStorage(string benchmarkType)
        {
            var benchmarkModel = storage.GetBenchmark(benchmarkType);
            if(benchmarkModel == null)
            {
                logger.Warn($"Benchmark {benchmarkType} not found in the storage");
                return null;
            }
            // Rules are read by the stored BenchmarkId. LoadRules returns null after a storage
            // error, and that null is passed to the mapper unchanged.
            var rules = storage.LoadRules(benchmarkModel.BenchmarkId);
            return BenchmarkMapper.ToDto(benchmarkModel, benchmarkType, rules);
        }
    }
}
