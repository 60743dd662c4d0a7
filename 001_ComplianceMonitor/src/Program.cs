/*
 * Entry point: it answers -v, then sets up logging and local storage from the arguments and runs
 * the command that CommandFactory builds from them. The -workdir value moves the NLog file target
 * and the database file into that directory; without it both keep their default relative names.
 * The SQLite storage is opened only when -applianceId is given, so otherwise the command receives
 * a null storage. The exit code is 0 for -v, the command's own result, or 1 on any setup or
 * command error, and the storage is disposed in a finally block however the command ends.
 */
using NLog;
using System;
using System.IO;

namespace ComplianceMonitor
{
    internal class Program
    {
        /// <summary>
        /// Base name of the database. Main prefixes the working directory, and SQLiteLocalStorage
        /// appends the .s3db extension.
        /// </summary>
        private static string DbFullpath = "ComplianceMonitor";

        private static ILogger Logger = LogManager.GetCurrentClassLogger();

        private static int Main(string[] args)
        {
            if (Utility.MyUtility.ArgHave(args, "-v"))
            {
                Console.WriteLine(ComplianceMonitor.Version.version);
                return 0;
            }

            string path = null;
            ILocalStorage localStorage = null;

            Logger.Debug("Compliance Monitor was run with arguments: " + string.Join(", ", args));

            try
            {
                try
                {
                    path = Utility.MyUtility.ArgGetString(args, "-workdir", "");
                    if (string.IsNullOrEmpty(path))
                    {
                        Logger.Warn("Working directory is not set, default one is using");
                    }

                    // Re-target the Logger
                    try
                    {
                        // This also runs when path is empty. Path.Combine then returns just the
                        // file name, so the log file lands relative to the current directory.
                        OverrideNLogConfig(path);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Exception on re-targeting the logger");
                        return 1;
                    }

                    // The arguments are logged a second time so that the message also reaches the
                    // log file in its new location.
                    Logger.Debug("Compliance Monitor was run with arguments: " + string.Join(", ", args));

                    DbFullpath = string.IsNullOrEmpty(path) ? DbFullpath : Path.Combine(path, DbFullpath);
                    var applianceId = Utility.MyUtility.ArgGetString(args, "-applianceId", "");
                    if (!string.IsNullOrEmpty(applianceId))
                    {
                        // InitDatabase returns null when it cannot connect, so localStorage can
                        // still be null after this call.
                        localStorage = SQLiteLocalStorage.InitDatabase(Logger, DbFullpath, Properties.Settings.Default.SharedKey, applianceId);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Exception on getting working directory. Please check the initial parameters, available disk size, and access.");
                    return 1;
                }
                try
                {
                    var commandFactory = new Commands.CommandFactory(path, localStorage, Logger);
                    var command = commandFactory.CreateCommand(args);
                    if (command == null)
                    {
                        Logger.Error("Command is not created. Please check the initial parameters.");
                        return 1;
                    }
                    var rError = command.Execute();
                    // A result of 0 is reported as success; any other value is returned as the
                    // exit code unchanged.
                    Logger.Debug($"Command ended {(rError == 0 ? "with" : "without")} success at {DateTime.UtcNow}");
                    return rError;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Unexpected error! Initial parameters are `{args}`", string.Join(" ", args));
                    return 1;
                }
            }
            finally
            {
                try
                {
                    localStorage?.Dispose();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error on disposing local storage");
                }
            }
        }

        /// <summary>
        /// Keeps only the file name of the FileTarget named logfile and places it under path, so a
        /// target writing to any folder as cm.log is moved to path/cm.log. ReconfigExistingLoggers
        /// applies the change, and Logger is fetched again afterwards. Any exception, including one
        /// caused by a missing logfile target, is caught in Main, which then returns 1.
        /// </summary>
        private static void OverrideNLogConfig(string path)
        {
            // Re-target the logger
            var targetListRuntime = NLog.LogManager.Configuration.FindTargetByName<NLog.Targets.FileTarget>("logfile");
            string logName = Path.GetFileName(targetListRuntime.FileName.ToString());
            targetListRuntime.FileName = Path.Combine(path, logName);
            LogManager.ReconfigExistingLoggers();
            Logger = LogManager.GetCurrentClassLogger();
        }
    }
}
