/*
 * Turns command-line arguments into a runnable command. CreateCommand reads the -command value and
 * matches it case-insensitively against getbenchmark, scan and clear. It then hands off to a
 * builder that reads -benchmarkType, -baseUrl and -applianceId, validates them and wires the
 * collaborators. Clear needs only an appliance id and a non-null local storage, while the other
 * two also need a base URL and a benchmark type and build a REST communicator and an authorizer.
 * Every failure is logged and returned as a null command rather than thrown, so callers must check
 * for null before calling Execute.
 */
using ComplianceMonitor.Models;
using ComplianceMonitor.Monitoring;
using ComplianceMonitor.Properties;
using ComplianceMonitorCommunicator;
using ComplianceMonitorDetective;
using ComplianceMonitorDetective.DataMiners;
using NLog;
using System;
using Utility;

namespace ComplianceMonitor.Commands
{
    public class CommandFactory
    {
        private readonly string _workDir;
        private readonly string _dbFullPath;
        /// <summary>
        /// The same storage instance is passed unchanged to every command built here; the factory
        /// neither creates nor disposes it.
        /// </summary>
        private readonly ILocalStorage _localStorage;
        private readonly ILogger _logger;

        public CommandFactory(string workDir, ILocalStorage localStorage, ILogger logger)
        {
            _workDir = workDir;
            _localStorage = localStorage;
            _logger = logger;
        }

        /// <summary>
        /// Returns null when -command is missing or empty or names no known command. The third
        /// argument to ArgGetString is the fallback value.
        /// </summary>
        public ICommand CreateCommand(string[] args)
        {
            string commandStr = MyUtility.ArgGetString(args, "-command", "");
            if (string.IsNullOrEmpty(commandStr))
            {
                _logger.Error("Command not specified");
                return null;
            }
            // Lower-casing makes the match case-insensitive: "Scan", "SCAN" and "scan" all select
            // the scan builder.
            commandStr = commandStr.ToLower();
            switch (commandStr)
            {
                case "getbenchmark":
                    return CreateCommandGetBenchmarkCommand(_localStorage, _logger, args);
                case "scan":
                    return CreateScanCommand(_localStorage, _logger, args);
                case "clear":
                    return CreateCommandClear(_localStorage, _logger, args);
                default:
                    _logger.Error("Unknown command: " + commandStr);
                    return null;
            }
        }

        /// <summary>
        /// Validates only the appliance id, because clearing makes no backend call, so the base URL
        /// and benchmark type may be empty. It also refuses when the factory was built with a null
        /// storage.
        /// </summary>
        private ICommand CreateCommandClear(ILocalStorage localStorage, ILogger logger, string[] args)
        {
            logger.Debug("Create clear command on parameters: " + string.Join(" ", args));
            var parameters = GetRequestDataParameters(args);
            logger.Debug($"workDir: {_workDir}, DbFullpath: {_dbFullPath}, benchmarkType: {parameters.BenchmarkType}, baseUrl: {parameters.BaseUrl}, applianceId: {parameters.ApplianceId}");
            if (CheckDBWorkParametersFail(parameters, logger))
            {
                return null;
            }
            if (_localStorage == null)
            {
                logger.Error("Local storage was not initialized");
                return null;
            }

            return new ClearCommand(_localStorage, _logger);
        }

        /// <summary>
        /// Needs all three parameters. The communicator is built from the base URL and the shared
        /// key in application settings, and the same instance goes to both the authorizer and the
        /// command.
        /// </summary>
        private ICommand CreateCommandGetBenchmarkCommand(ILocalStorage localStorage, ILogger logger, string[] args)
        {
            logger.Debug("Create get benchmark command on parameters: " + string.Join(" ", args));
            var parameters = GetRequestDataParameters(args);
            logger.Debug($"workDir: {_workDir}, DbFullpath: {_dbFullPath}, benchmarkType: {parameters.BenchmarkType}, baseUrl: {parameters.BaseUrl}, applianceId: {parameters.ApplianceId}");

            if (CheckParametersFail(parameters, logger))
            {
                return null;
            }

            IComplianceMonitorCommunicator complianceMonitorCommunicator = new RestComplianceMonitorCommunicator(parameters.BaseUrl, Settings.Default.SharedKey, new RestSharpFactoryForIRestClient());
            var authorizationService = new MonitorAuthorizer(complianceMonitorCommunicator, new TaskDelayer(), logger);
            GetBenchmarkCommand sc = new GetBenchmarkCommand(localStorage, logger, complianceMonitorCommunicator, parameters.BenchmarkType, parameters.ApplianceId, authorizationService);
            return sc;
        }

        /// <summary>
        /// Uses the same validation as get-benchmark. One communicator is shared by the authorizer,
        /// the benchmark worker and the command, and the authorizer is shared by the worker and the
        /// command. Each of the three gets its own TaskDelayer.
        /// </summary>
        private ICommand CreateScanCommand(ILocalStorage localStorage, ILogger logger, string[] args)
        {
            logger.Debug("Create scan command on parameters: " + string.Join(" ", args));
            var parameters = GetRequestDataParameters(args);
            logger.Debug($"workDir: {_workDir}, DbFullpath: {_dbFullPath}, benchmarkType: {parameters.BenchmarkType}, baseUrl: {parameters.BaseUrl}, applianceId: {parameters.ApplianceId}");

            if (CheckParametersFail(parameters, logger))
            {
                return null;
            }

            IComplianceMonitorCommunicator complianceMonitorCommunicator = new RestComplianceMonitorCommunicator(parameters.BaseUrl, Settings.Default.SharedKey, new RestSharpFactoryForIRestClient());
			var authorizationService = new MonitorAuthorizer(complianceMonitorCommunicator, new TaskDelayer(), logger);
            var benchmarkWorker = new MonitorBenchmarkWorker(complianceMonitorCommunicator, localStorage, new TaskDelayer(), logger, authorizationService);
            return new ScanCommand(localStorage, logger, complianceMonitorCommunicator, parameters.BenchmarkType, parameters.ApplianceId, authorizationService, benchmarkWorker, new TaskDelayer());
        }

        /// <summary>
        /// Reads the three request flags, each with an empty-string fallback, into a new parameters
        /// object.
        /// </summary>
        private CommonRequestDataParameters GetRequestDataParameters(string[] args)
        {
            string benchmarkType = MyUtility.ArgGetString(args, "-benchmarkType", "");
            string baseUrl = MyUtility.ArgGetString(args, "-baseUrl", "");
            string applianceId = MyUtility.ArgGetString(args, "-applianceId", "");
            return new CommonRequestDataParameters()
            {
                BaseUrl = baseUrl,
                BenchmarkType = benchmarkType,
                ApplianceId = applianceId,
            };
        }

        /// <summary>
        /// Returns true on failure and logs the reason. Only the appliance id is checked here, and
        /// null and empty are treated alike.
        /// </summary>
        private bool CheckDBWorkParametersFail(CommonRequestDataParameters parameters, ILogger logger)
        {
            if (string.IsNullOrEmpty(parameters.ApplianceId))
            {
                logger.Error("Appliance ID is not set");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the appliance id, then the base URL, then the benchmark type, and stops at the
        /// first missing one. For example, with neither -applianceId nor -baseUrl given, only
        /// "Appliance ID is not set" is logged.
        /// </summary>
        private bool CheckParametersFail(CommonRequestDataParameters parameters, ILogger logger)
        {
            if (CheckDBWorkParametersFail(parameters, logger))
            {
                return true;
            }
            if (string.IsNullOrEmpty(parameters.BaseUrl))
            {
                logger.Error("Base URL is not set");
                return true;
            }
            if (string.IsNullOrEmpty(parameters.BenchmarkType))
            {
                logger.Error("Benchmark type is not set");
                return true;
            }
            return false;
        }
    }
}
