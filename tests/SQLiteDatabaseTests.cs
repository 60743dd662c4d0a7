using SQLiteWrapper;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace Security.Tests
{
    public class SQLiteDatabaseTests
    {
        private static SQLiteDatabase NewDatabase(out string file)
        {
            file = Path.Combine(ProgramRunner.NewTempDir(), "test.s3db");
            var db = new SQLiteDatabase($"Data Source={file};Default Timeout=0");
            db.ExecuteNonQuery("create table t (name text)");
            db.ExecuteNonQuery("insert into t values ('a'), ('b')");
            return db;
        }

        [Fact]
        public void ASingleValueReadLeavesNoStatementOpen()
        {
            var db = NewDatabase(out _);

            Assert.Equal("a", db.GetSingleStringValue("select name from t"));
            db.ExecuteNonQuery("VACUUM");
            db.Close();
        }

        [Fact]
        public void AWriteThatStaysLockedThrows()
        {
            var db = NewDatabase(out string file);
            db.Close();
            using (var other = new SQLiteConnection($"Data Source={file}"))
            {
                other.Open();
                new SQLiteCommand("BEGIN EXCLUSIVE", other).ExecuteNonQuery();

                Assert.Throws<SQLiteException>(() => db.ExecuteNonQuery("insert into t values ('c')"));
            }
        }
    }
}
