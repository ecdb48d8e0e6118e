using System;
using System.IO;

namespace Backend.Tests
{
    /// <summary>
    /// A SQLite database of the OData ORM cache (060's tables, from its CnDOData.sqlite.sql) for one test.
    /// </summary>
    static class OrmCacheDatabase
    {
        /// <summary>Creates the cache's tables in the database at this path.</summary>
        public static void Create(string db)
        {
            SqliteFile.Execute(db, File.ReadAllText(Path.Combine(RepoRoot(), "060_ZalviRoMSODataOrmCache/Model/CnDOData.sqlite.sql")));
        }

        /// <summary>Points the cache at the database at this path; its name spaces are made as they are met.</summary>
        public static void Use(string db)
        {
            ZalviRo.MS.OData.OrmCache.Common.SetConnectionString("metadata=res://*/CnDOData.csdl|res://*/CnDOData.ssdl|res://*/CnDOData.msl;provider=System.Data.SQLite.EF6;provider connection string=\"data source=" + db + "\"");
            ZalviRo.MS.OData.OrmCache.Schemas.AutoCreateNameSpaces = true;
        }

        static string RepoRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Backend.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
