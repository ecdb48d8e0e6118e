namespace ZalviRo.Driver.WCF
{
    using System.Data.Entity;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Creates the tables of a SQLite database from a schema shipped inside this library (an
    /// embedded SQL script) when the database holds no table yet, e.g. on the first start.
    /// </summary>
    public class SchemaInitializer<TContext> : IDatabaseInitializer<TContext> where TContext : DbContext
    {
        private readonly string _schemaResource;

        public SchemaInitializer(string schemaResource)
        {
            _schemaResource = schemaResource;
        }

        public void InitializeDatabase(TContext context)
        {
            if (context.Database.SqlQuery<long>("SELECT count(*) FROM sqlite_master WHERE type = 'table'").Single() > 0)
            {
                return;
            }

            using (var stream = typeof(SchemaInitializer<TContext>).Assembly.GetManifestResourceStream(_schemaResource))
            using (var reader = new StreamReader(stream))
            {
                context.Database.ExecuteSqlCommand(TransactionalBehavior.EnsureTransaction, reader.ReadToEnd());
            }
        }
    }
}
