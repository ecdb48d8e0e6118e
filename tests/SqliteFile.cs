using System.Data.SQLite;

namespace Backend.Tests
{
    /// <summary>A test's SQLite database file, made by a script.</summary>
    static class SqliteFile
    {
        /// <summary>Runs the SQL script on the database at this path (created if missing).</summary>
        public static void Execute(string path, string sql)
        {
            using (var cnx = new SQLiteConnection("Data Source=" + path))
            {
                cnx.Open();
                using (var cmd = cnx.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
