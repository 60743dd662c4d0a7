/*
 * Persists benchmarks, their rules and collected scan values in an SQLite file opened with a key
 * derived from the shared key and the appliance id. InitDatabase is the usual way in: it opens the
 * file and, when a test query fails, replaces the file with a copy of the bundled template and
 * sets the key on that copy. The Benchmark, Rules and CollectedValues tables are linked by
 * BenchmarkId and RuleId. Most methods open the connection, run their SQL and close it again,
 * building the SQL by string interpolation and passing values through EscapeSqlValue. On failure
 * some methods log and return null, false or -1, while others log and rethrow.
 */
using ComplianceMonitor.Mappers;
using ComplianceMonitor.Models;
using NLog;
using SQLiteWrapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace ComplianceMonitor
{
    public class SQLiteLocalStorage : ILocalStorage, IDisposable
    {
        private readonly ILogger logger;
        /// <summary>
        /// Most public methods open this connection and close it again, mostly in a finally block,
        /// so no connection is left open between their calls.
        /// </summary>
        private readonly ISQLiteDatabase db = null;

        /// <summary>
        /// Suffix that EnsureDBFileExtension adds to database paths.
        /// </summary>
        private const string @extension = ".s3db";

        /// <summary>
        /// Options appended to the connection string built by the private constructor.
        /// FailIfMissing=True makes a missing file surface as an error instead of producing a new
        /// empty database.
        /// </summary>
        private const string extraDbParamsNoPwd =
            "FailIfMissing=True; " +
            "Connection Timeout=120; " +
            "Version=3; " +
            "Pooling=True; " +
            "Max Pool Size=200; " +
            "Journal Mode=Off; " +
            "Synchronous=Full; " +
            "UTF16Encoding=True;";

        /// <summary>
        /// Full path including the .s3db extension. Only the private constructor sets it, so an
        /// instance built from an ISQLiteDatabase has a null path, and CheckFilePath returns false
        /// for that instance.
        /// </summary>
        private readonly string dbPath;

        /// <summary>
        /// Folder of numbered migration scripts, which SelfCheck looks up next to the executing
        /// assembly.
        /// </summary>
        private const string migrationsFolder = "SQLiteMigrations";

        /// <summary>
        /// Template database that SelfCheck and CloneTemplateDatabase copy from the entry
        /// assembly's directory.
        /// </summary>
        private const string TemplateName = "ComplianceMonitorTemplate.s3db";

        /// <summary>
        /// Builds the connection string from the path, with the extension ensured, and hands the
        /// key to SQLiteDatabase. InitDatabase passes null as the key when it opens a fresh
        /// template copy.
        /// </summary>
        private SQLiteLocalStorage(string dbFullPath, string key, ILogger logger)
        {
            this.logger = logger ?? LogManager.GetCurrentClassLogger();
            dbPath = EnsureDBFileExtension(dbFullPath);
            var cs = $"Data Source={dbPath};{extraDbParamsNoPwd}";
            db = new SQLiteDatabase(cs, key, logger);
        }

        /// <summary>
        /// Uses a database object created elsewhere; a null logger falls back to the class logger.
        /// </summary>
        public SQLiteLocalStorage(ISQLiteDatabase db, ILogger logger = null)
        {
            this.logger = logger ?? LogManager.GetCurrentClassLogger();
            this.db = db;
        }

        /// <summary>
        /// Inserts one Benchmark row and returns true, or logs the error and returns false. The
        /// type is stored without spaces to match GetBenchmark and GetBenchmarkId, which also strip
        /// spaces from their argument: CIS Level 1 is stored and found as CISLevel1.
        /// </summary>
        public bool SaveNewBenchmark(string benchmarkId, string benchmarkType)
        {
            try
            {
                db.Open();
                int lastRowId = 0;
                var benchmarkInfo = new Dictionary<string, string>()
                {
                    {nameof(BenchmarkModel.BenchmarkId), benchmarkId},
                    {nameof(BenchmarkModel.Type), RemoveSpaces(benchmarkType)}
                };
                lastRowId = db.InsertRow("Benchmark", benchmarkInfo);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while save a new Benchmark Id={id}, Type={type}",
                    benchmarkId, benchmarkType);
                return false;
            }
            finally
            {
                try
                {
                    db.Close();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error when closing the BD connection");
                }
            }
        }

        /// <summary>
        /// Deletes a benchmark together with its rules and their collected values. Errors are
        /// logged and rethrown.
        /// </summary>
        public void RemoveBenchmark(string benchmarkId)
        {
            // Rules are loaded first, with their own open and close, because their RuleIds are
            // needed to find the CollectedValues rows; the Rules rows are deleted last. If
            // LoadRules fails it returns null, the loop below then throws, and that exception is
            // logged and rethrown.
            var rules = LoadRules(benchmarkId);
            try
            {
                db.Open();

                foreach (var rule in rules)
                {
                    // EscapeSqlValue doubles any quotes in the RuleId so that the value stays
                    // inside the SQL string literal.
                    db.DeleteRows(nameof(CollectedValues), $"{nameof(CollectedValues.RuleId)}='{EscapeSqlValue(rule.RuleId)}'");
                }

                //Delete all values with the BenchmarkId
                db.DeleteRows("Benchmark", $"{nameof(BenchmarkModel.BenchmarkId)}='{EscapeSqlValue(benchmarkId)}'");
                // The Rules table is filtered by a column named like BenchmarkModel.BenchmarkId,
                // which is also the name of RuleModel.BenchmarkId.
                db.DeleteRows("Rules", $"{nameof(BenchmarkModel.BenchmarkId)}='{EscapeSqlValue(benchmarkId)}'");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while remove the {benchmarkId} Benchmark", benchmarkId);
                throw;
            }
            finally
            {
                try
                {
                    db.Close();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error when closing the BD connection");
                    // Unlike most methods here, this one rethrows a failed close, so callers such
                    // as SaveBenchmark see it.
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns all rules of a benchmark: an empty list when no row matches, and null after a
        /// logged error.
        /// </summary>
        public List<RuleModel> LoadRules(string benchmarkId)
        {
            try
            {
                db.Open();
                var dbrules = db.GetDataTable($"select * from Rules where {nameof(BenchmarkModel.BenchmarkId)} = '{EscapeSqlValue(benchmarkId)}'");
                var rules = new List<RuleModel>();
                foreach (DataRow row in dbrules.Rows)
                {
                    rules.Add(DBHelper.ConvertDataRowToClass<RuleModel>(row));
                }
                return rules;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error loading the `{id}` benchmark rules", benchmarkId);
            }
            finally
            {
                try
                {
                    db.Close();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error when closing the BD connection");
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the Benchmark row whose space-free type matches, or null when no row matches or
        /// an error was logged.
        /// </summary>
        public BenchmarkModel GetBenchmark(string benchmarkType)
        {
            try
            {
                db.Open();
                var dbrules = db.GetDataTable($"select * from Benchmark where {nameof(BenchmarkModel.Type)} = '{EscapeSqlValue(RemoveSpaces(benchmarkType))}'");
                var resultList = new List<BenchmarkModel>();
                foreach (DataRow row in dbrules.Rows)
                {
                    // Only the first row is converted. Returning from inside the loop still runs
                    // the finally block that closes the connection.
                    return DBHelper.ConvertDataRowToClass<BenchmarkModel>(row);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error getting the `{type}` benchmark rules", benchmarkType);
            }
            finally
            {
                try
                {
                    db.Close();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error when closing the BD connection");
                }
            }
            return null;
        }

        /// <summary>
        /// Inserts one CollectedValues row per scan result, keyed by the string form of the rule
        /// Guid. All rows share one timestamp written in the u pattern, yyyy-MM-dd HH:mm:ssZ.
        /// Errors are logged and rethrown.
        /// </summary>
        public void AddNewValues(Dictionary<Guid, string> scanResults, DateTime dateTime)
        {
            var time = dateTime.ToString("u");

            try
            {
                db.Open();
                foreach (var result in scanResults)
                {

                    var values = new Dictionary<string, string>() {
                        {nameof(ValueModel.RuleId), result.Key.ToString()},
                        {nameof(ValueModel.Value), result.Value.ToString()},
                        {nameof(ValueModel.Timestamp), time }
                    };
                    //Add 
                    db.InsertRow(nameof(CollectedValues), values);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error inserting a new rule value");
                throw;
            }
            finally
            {
                try
                {
                    db.Close();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error when closing the BD connection");
                }
            }
        }

        /// <summary>
        /// Inserts one Rules row per rule within a single open connection. Errors, including a
        /// ToString call on a null RuleId or CheckType, are logged and not rethrown.
        /// </summary>
        public void SaveRules(List<RuleModel> rules)
        {
            try
            {
                db.Open();
                foreach (var rule in rules)
                {
                    var values = new Dictionary<string, string>() {
                        {nameof(RuleModel.RuleId), rule.RuleId.ToString() },
                        {nameof(RuleModel.Name), rule.Name},
                        {nameof(RuleModel.CheckType), rule.CheckType.ToString()},
                        {nameof(RuleModel.CheckPattern), rule.CheckPattern},
                        {nameof(RuleModel.BenchmarkId), rule.BenchmarkId}
                    };
                    db.InsertRow("Rules", values);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error when saving rule changes.");
            }
            finally
            {
                try
                {
                    db.Close();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error when closing the BD connection");
                }
            }
        }

        /// <summary>
        /// Returns the stored value of every rule of one benchmark, keyed by rule Guid, by joining
        /// CollectedValues to Rules and Rules to Benchmark. Returns null after a logged error.
        /// </summary>
        public Dictionary<Guid, string> GetPrevious(string benchmarkId)
        {
            Dictionary<Guid, string> previousResult = null;
            try
            {
                db.Open();
                var dbrules = db.GetDataTable($"select cv.* from {nameof(CollectedValues)} cv inner join Rules rs on rs.RuleId = cv.RuleId inner join Benchmark bm on bm.{nameof(BenchmarkModel.BenchmarkId)} = rs.{nameof(BenchmarkModel.BenchmarkId)} where bm.{nameof(BenchmarkModel.BenchmarkId)} = '{EscapeSqlValue(benchmarkId)}'");
                var resultList = new List<ValueModel>();
                foreach (DataRow row in dbrules.Rows)
                {
                    resultList.Add(DBHelper.ConvertDataRowToClass<ValueModel>(row));
                }

                // ToDictionary throws when two rows share a RuleId or when a RuleId is not a Guid.
                // For example, two CollectedValues rows for one rule raise an ArgumentException,
                // which is caught, so the method returns null.
                previousResult = resultList.ToDictionary(v => Guid.Parse(v.RuleId), v => v.Value);
                db.Close();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error when retrieving previously stored values.");
                db.Close();
            }
            return previousResult;
        }

        /// <summary>
        /// Overwrites the value and timestamp of the CollectedValues rows whose RuleId matches each
        /// scan result. Errors, including close failures, are logged and rethrown.
        /// </summary>
        public void UpdateValues(Dictionary<Guid, string> scanResults, DateTime dateTime)
        {
            try
            {
                db.Open();
                foreach (var result in scanResults)
                {
                    var values = new Dictionary<string, string>() {
                        {nameof(ValueModel.RuleId), result.Key.ToString()},
                        {nameof(ValueModel.Value), result.Value.ToString()},
                        {nameof(ValueModel.Timestamp), dateTime.ToString("u") }
                    };
                    //Update 
                    var where = $"{nameof(ValueModel.RuleId)} = '{values[nameof(ValueModel.RuleId)]}'";
                    // The RuleId in the WHERE clause comes from Guid.ToString, which yields only
                    // hex digits and hyphens, so it is not escaped.
                    db.UpdateRows(nameof(CollectedValues), values, where);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error updating scanned values.");
                throw;
            }
            finally
            {
                try
                {
                    db.Close();
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Creates the database from the template when the file is missing. It then applies every
        /// migration whose file name is an integer above the stored version, in numeric order.
        /// Files with other names are skipped.
        /// </summary>
        public void SelfCheck()
        {
            if (!File.Exists(dbPath))
            {
                try
                {
                    // The directory is created first because File.Copy does not create missing
                    // folders.
                    string dir = Path.GetDirectoryName(dbPath);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                    var appExeDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                    var appTemplatePath = Path.Combine(appExeDir, TemplateName);
                    logger.Debug($"Initialize the database {dbPath} from the template {appTemplatePath}");
                    File.Copy(appTemplatePath, dbPath);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"Copy database template to {dbPath} failed.");
                    throw;
                }
            }

            // The version is read once, before the loop. GetVersion returns -1 on error, in which
            // case every migration numbered 0 or higher runs.
            var currentVersion = GetVersion();
            var dir2 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var migrationExeDir = Path.Combine(dir2, migrationsFolder);
            // Files with non-numeric names sort first under int.MinValue and are skipped below.
            // Sorting by number runs 2.sql before 10.sql, an order that a plain string sort would
            // reverse.
            foreach (string migrationFile in Directory.GetFiles(migrationExeDir).OrderBy(f => int.TryParse(Path.GetFileNameWithoutExtension(f), out int n) ? n : int.MinValue))
            {
                var versionString = Path.GetFileNameWithoutExtension(migrationFile);
                if (int.TryParse(versionString, out int version))
                {
                    if (version > currentVersion)
                    {
                        var content = string.Empty;
                        logger.Debug($"Apply migration {version}");
                        try
                        {
                            content = File.ReadAllText(migrationFile);
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex, $"Read file {migrationFile} failed");
                            throw;
                        }
                        try
                        {
                            ApplyMigration(content);
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex, $"Applying migration {migrationFile} failed");
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the BenchmarkId of one Benchmark row whose space-free type matches, or null when
        /// no row matches or an error was logged.
        /// </summary>
        public string GetBenchmarkId(string benchmarkType)
        {
            string benchmarkId = null;
            try
            {
                db.Open();
                benchmarkId = db.GetSingleStringValue($"select {nameof(BenchmarkModel.BenchmarkId)} from Benchmark where {nameof(BenchmarkModel.Type)} = '{EscapeSqlValue(RemoveSpaces(benchmarkType))}' Limit 1;");
                db.Close();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error getting benchmark `{type}` type.", benchmarkType);
            }
            return benchmarkId;
        }

        /// <summary>
        /// Runs only when the database file exists. It empties the Benchmark, Rules and
        /// CollectedValues tables, then runs VACUUM to shrink the file. Errors are logged and not
        /// rethrown.
        /// </summary>
        public void ClearLocalData()
        {
            if (!CheckFilePath()) return;
            try
            {
                db.Open();
                db.ClearTable("Benchmark");
                db.ClearTable("Rules");
                db.ClearTable(nameof(CollectedValues));
                db.ExecuteNonQuery("VACUUM");
                db.Close();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error deleting local data.");
            }
        }

        /// <summary>
        /// Reports whether dbPath exists. Being virtual, the check can be replaced in a derived
        /// class.
        /// </summary>
        public virtual bool CheckFilePath()
        {
            return File.Exists(dbPath);
        }

        /// <summary>
        /// Runs the whole migration file as one non-query command. On failure the command text is
        /// logged and the exception is rethrown to SelfCheck.
        /// </summary>
        private void ApplyMigration(string migrationCommand)
        {
            try
            {
                db.Open();
                var result = 0;
                result = db.ExecuteNonQuery(migrationCommand);
                db.Close();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to execute the {command} migration command.", migrationCommand);
                throw;
            }
        }

        /// <summary>
        /// Reads the Version column of the first Meta row as a long and casts it to int. Any error,
        /// including an empty Meta table, gives -1.
        /// </summary>
        public int GetVersion()
        {
            try
            {
                db.Open();
                var dataTable = db.GetDataTable("select * from Meta");
                var row = dataTable.Rows[0];
                long version = (long)row[dataTable.Columns[nameof(Meta.Version)]];
                db.Close();
                return (int)version;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Data version retrieval error.");
                return -1;
            }
        }

        /// <summary>
        /// Removes only space characters, not tabs; a null input throws.
        /// </summary>
        private string RemoveSpaces(string input)
        {
            return input.Replace(" ", string.Empty);
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside an SQL string literal, so it's becomes
        /// it''s; null stays null.
        /// </summary>
        private static string EscapeSqlValue(string input)
        {
            return input?.Replace("'", "''");
        }

        /// <summary>
        /// Only closes the connection. Close errors are logged, not thrown, and Program calls this
        /// from its finally block.
        /// </summary>
        public void Dispose()
        {
            try
            {
                db?.Close();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error when closing the DB connection");
            }
        }

        /// <summary>
        /// Appends .s3db unless the path already ends with it: ComplianceMonitor becomes
        /// ComplianceMonitor.s3db, while ComplianceMonitor.s3db stays as it is.
        /// </summary>
        public static string EnsureDBFileExtension(string dbPath)
        {
            return dbPath.EndsWith(extension) ? dbPath : dbPath + extension;
        }

        /// <summary>
        /// Runs SELECT 1 and returns true when a row comes back; any exception gives false.
        /// InitDatabase takes false as the signal to replace the file with the template.
        /// </summary>
        public bool TestConnection()
        {
            try
            {
                var testResult = db.GetDataTable("SELECT 1");
                return testResult.Rows.Count > 0;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Database connection test failed.");
                return false;
            }
        }

        public void ChangePassword(string password)
        {
            db.ChangePassword(password);
        }

        /// <summary>
        /// Derives the database key: the shared key and the appliance id are concatenated, hashed
        /// with SHA-256 over their UTF-8 bytes and Base64-encoded, so the 32 hash bytes become a
        /// 44-character string. The same pair always yields the same key, and a different shared
        /// key or appliance id yields a different one.
        /// </summary>
        public static string GetDbKey(string key, string applianceId)
        {
            string original = key + applianceId;

            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(original));
                string base64Hash = Convert.ToBase64String(hashBytes);
                return base64Hash;
            }
        }

        /// <summary>
        /// Adds the extension before checking, and does nothing when the file is absent.
        /// </summary>
        public static void DeleteDatabaseFile(string dbPath)
        {
            dbPath = EnsureDBFileExtension(dbPath);
            if (File.Exists(dbPath))
            {
                File.Delete(dbPath);
            }
        }

        /// <summary>
        /// Replaces dbPath with a fresh copy of the template from the entry assembly's directory.
        /// The old file is deleted first because File.Copy without overwrite throws when the target
        /// exists. The file is copied to dbPath exactly as given, so callers pass the path with its
        /// extension, as InitDatabase does.
        /// </summary>
        public static void CloneTemplateDatabase(string dbPath)
        {
            DeleteDatabaseFile(dbPath);
            var outdir  = Path.GetDirectoryName(dbPath);
            if (!Directory.Exists(outdir))
                Directory.CreateDirectory(outdir);
            var exedir  = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var sourcePath  = Path.Combine(exedir, TemplateName);
            File.Copy(sourcePath, dbPath);
        }

        /// <summary>
        /// Opens the appliance database with the derived key and returns it, or returns null when
        /// even a fresh template copy fails the connection test.
        /// </summary>
        public static ILocalStorage InitDatabase(ILogger logger, string dbPath, string appKey, string applianceId)
        {
            string pwd = string.Empty;
            var key = GetDbKey(appKey, applianceId);
            dbPath = EnsureDBFileExtension(dbPath);
            var storage = new SQLiteLocalStorage(dbPath, key, logger);//Open with the pwd
            if (!storage.TestConnection())//Create a new DB
            {
                storage.Dispose();
                logger.Info("Database not found. Creating new one.");

                // Whatever made the test fail, any existing file at dbPath is deleted here and
                // replaced by the template, so the data stored in it is lost.
                CloneTemplateDatabase(EnsureDBFileExtension(dbPath));//Copy template
                // The template is opened without a key. ChangePassword then sets the derived key,
                // so that later runs can open the file with GetDbKey's result.
                storage = new SQLiteLocalStorage(dbPath, null, logger);//Open template
                storage.ChangePassword(key);//Init pwd

                if (!storage.TestConnection())//Check that all is fine
                {
                    logger.Error("Unable to connect to the database. Please check the initial parameters, available disk size, and access.");
                    //Exit with err
                    return null;
                }
            }
            return storage;
        }
    }
}
