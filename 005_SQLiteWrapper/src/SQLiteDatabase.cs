/*
 * Wraps one SQLiteConnection behind ISQLiteDatabase and builds insert, update and delete
 * statements from a table name, a column-to-value dictionary and a raw where clause. Every
 * non-query ends in ExecuteNonQueryCommand, which reopens a closed connection and retries while
 * the file is locked; reads also reopen the connection but run once. Open applies the stored key
 * before opening, and ChangePassword rekeys the database and keeps the new key for later reopens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using NLog;

namespace SQLiteWrapper
{
    public interface ISQLiteDatabase
    {
        int ClearTable(string table);

        void Close();

        int DeleteRows(string tableName, string where);

        int ExecuteNonQuery(string sql);

        int ExecuteNonQueryCommand(SQLiteCommand mycommand);

        DataTable GetDataTable(string sql);

        string GetSingleStringValue(string sql);

        int InsertRow(string tableName, Dictionary<string, string> data);

        void Open();

        int UpdateRows(string tableName, Dictionary<string, string> data, string where);

        void ChangePassword(string password);
    }

    public class SQLiteDatabase : ISQLiteDatabase
    {
        /// <summary>
        /// The single connection every command uses; it lives as long as the object and is reopened
        /// whenever a call finds it Closed.
        /// </summary>
        private SQLiteConnection sqlConnection { get; set; }

        private readonly ILogger logger;

        private readonly int insertRetries = 5;

        /// <summary>
        /// Key that Open passes to SetPassword; the first constructor stores its key argument, null
        /// when omitted, the second leaves this initial value, and ChangePassword replaces it.
        /// </summary>
        private string dbKey = string.Empty;

        /// <summary>
        /// Only creates the connection; nothing opens until Open or the first call that finds it
        /// closed.
        /// </summary>
        public SQLiteDatabase(string connectionString, string key = null, ILogger logger = null)
        {
            this.logger = logger ?? LogManager.GetCurrentClassLogger();
            sqlConnection = new SQLiteConnection(connectionString);
            dbKey = key;
        }

        /// <summary>
        /// Opens at once, sets no password and has no fallback logger; a failed open is logged, not
        /// thrown, leaving a closed connection for later calls to reopen.
        /// </summary>
        public SQLiteDatabase(string connectionString, ILogger logger)
        {
            this.logger = logger;
            sqlConnection = new SQLiteConnection(connectionString);
            try
            {
                sqlConnection.Open();
            }
            catch (Exception ex)
            {
                this.logger.Error(ex);
            }
        }

        public void Open()
        {
            try
            {
                // Returning here keeps an already open connection from being given the key again.
                if (sqlConnection.State == ConnectionState.Open)
                    return;

                sqlConnection.SetPassword(dbKey);
                sqlConnection.Open();
                sqlConnection.DefaultTimeout = 120;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller's next command runs against a
                // connection that did not open.
                logger.Error(ex);
            }
        }

        public int ClearTable(string table)
        {
            // The table name goes into the SQL text as given, and with no where clause every row
            // is removed; the affected row count is returned.
            var sql = string.Format("delete from {0};", table);
            return ExecuteNonQuery(sql);
        }

        public int ExecuteNonQuery(string sql)
        {
            using SQLiteCommand mycommand = new SQLiteCommand(sqlConnection);
            mycommand.CommandText = sql;
            return ExecuteNonQueryCommand(mycommand);
        }

        /// <summary>
        /// Tries up to insertRetries (5) times, 2 seconds apart, only while the message says the
        /// file is locked; any other error, or the lock on the last try, is rethrown.
        /// </summary>
        public int ExecuteNonQueryCommand(SQLiteCommand mycommand)
        {
            int inserted = 0;
            int retries = 0;

            while (retries < insertRetries)
            {
                try
                {
                    // Checked on every attempt, so a connection closed by Close or by a failed
                    // open is reopened before a retry.
                    if (sqlConnection.State == ConnectionState.Closed)
                        Open();

                    inserted = mycommand.ExecuteNonQuery();
                    return inserted;

                }
                catch (Exception ex)
                {
                    // The message is lowered before matching; with insertRetries 5, a lock at
                    // retries 0 to 3 sleeps and loops, while a lock at retries 4 fails the second
                    // test and is rethrown, so at most four waits, 8 seconds in all.
                    if (ex.Message.ToLower().Contains("is locked") && retries < insertRetries - 1)
                    {
                        Thread.Sleep(2000);
                    }
                    else
                    {
                        throw;
                    }

                }

                retries++;
            }
            return inserted;
        }

        public int InsertRow(string tableName, Dictionary<string, string> data)
        {
            string cols = "";
            string vals = "";

            using SQLiteCommand mycommand = new SQLiteCommand(sqlConnection);

            foreach (KeyValuePair<string, string> val in data)
            {
                var cleankey = val.Key.ToString();
                cols += string.Format(" {0},", cleankey);
                vals += string.Format(" @{0},", cleankey.Replace("\0", string.Empty));
                mycommand.Parameters.Add(new SQLiteParameter("@" + cleankey, val.Value as object));
            }

            // Drops the trailing comma; an empty dictionary leaves length 0, and Substring(0, -1)
            // throws ArgumentOutOfRangeException.
            cols = cols.Substring(0, cols.Length - 1);
            vals = vals.Substring(0, (vals.Length - 1));
            // Names go into the text unquoted while values are bound; for {name: "a", age: "3"} on
            // people this gives "insert into people( name, age) values( @name, @age);".
            mycommand.CommandText = string.Format("insert into {0}({1}) values({2});", tableName, cols, vals);

            return ExecuteNonQueryCommand(mycommand);
        }

        public void Close()
        {
            // The object stays usable after Close: later calls that find the connection Closed
            // reopen it through Open with the current key.
            if (sqlConnection.State != ConnectionState.Closed)
            {
                sqlConnection.Close();
            }

            GC.Collect();
        }

        public int UpdateRows(string tableName, Dictionary<string, string> data, string where)
        {
            List<string> vals = new List<string>();
            using SQLiteCommand mycommand = new SQLiteCommand(sqlConnection);

            foreach (KeyValuePair<string, string> val in data)
            {
                var cleanval = val.Key.ToString().Replace("\0", string.Empty);
                vals.Add(string.Format("{0} = @{0}", cleanval, cleanval));
                // Null characters are stripped from both names and values here; a null value
                // is bound as NULL, as InsertRow does.
                mycommand.Parameters.Add(new SQLiteParameter("@" + cleanval, val.Value?.Replace("\0", string.Empty) as object));
            }

            // For {name: "b"} and where "id = 1" on people this gives "update people set name =
            // @name where id = 1;"; an empty dictionary leaves "set  where", which SQLite rejects
            // and ExecuteNonQueryCommand rethrows.
            mycommand.CommandText = string.Format("update {0} set {1} where {2};", tableName, string.Join(", ", vals.ToArray()), where);
            return ExecuteNonQueryCommand(mycommand);
        }

        public int DeleteRows(string tableName, string where)
        {
            var sql = string.Format("delete from {0} where {1};", tableName, where);
            return ExecuteNonQuery(sql);
        }

        public DataTable GetDataTable(string sql)
        {
            // Reads reopen a closed connection as writes do, but they are not retried when the
            // file is locked.
            if (sqlConnection.State == ConnectionState.Closed)
            {
                Open();
            }

            DataTable data = new DataTable();
            using SQLiteCommand mycommand = new SQLiteCommand(sqlConnection);
            mycommand.CommandText = sql;
            SQLiteDataAdapter mAdapter = new SQLiteDataAdapter(mycommand);
            mAdapter.Fill(data);
            mAdapter.Dispose();
            return data;
        }

        public string GetSingleStringValue(string sql)
        {
            string returnValue = null;
            if (sqlConnection.State == ConnectionState.Closed)
            {
                Open();
            }

            using SQLiteCommand mycommand = new SQLiteCommand(sqlConnection) { CommandText = sql };
            // The reader and command are disposed on return, so no statement stays open.
            using SQLiteDataReader reader = mycommand.ExecuteReader();

            // Only the first column of the first row is read; with no rows the method returns
            // null.
            if (reader.Read())
            {
                var _temp = reader.GetString(0);
                returnValue = _temp;
            }

            return returnValue;
        }

        public void ChangePassword(string password)
        {
            if (sqlConnection.State == ConnectionState.Closed)
            {
                Open();
            }

            // Needs the connection open, hence the check above; storing the new key lets a later
            // Open after Close use it.
            sqlConnection.ChangePassword(password);
            dbKey = password;
        }
    }
}
