/*
 * Entity Framework context for the application database: it exposes one DbSet per table, builds
 * its model through MapTables, and wraps database functions by turning each C# argument into a
 * named ObjectParameter passed to ExecuteFunction. SelectRssfeed is the exception: it builds its
 * result in memory from the Rssfeed and RssFeedStatus sets and calls no database function. All
 * members work through one context instance, so sets and function calls share its connection and
 * change tracking.
 */
namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Linq;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    
    public partial class CnDBAIEntities : DbContext
    {
        /// <summary>
        /// The "name=" form makes Entity Framework look up a connection string called
        /// CnDBAIEntities in the application configuration and fail if none exists.
        /// </summary>
        public CnDBAIEntities()
            : base("name=CnDBAIEntities")
        {
        }
    
        /// <summary>
        /// The model is built from these classes and the mapping in CnDBAIEntities.Model.cs.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Entity Framework builds and caches the model once per context type, when it is first
            // needed, so edits to MapTables take effect only after a restart.
            MapTables(modelBuilder);
        }
    
        public virtual DbSet<Companies> Companies { get; set; }
        public virtual DbSet<Data_Domain_Paths> Data_Domain_Paths { get; set; }
        public virtual DbSet<Menu_Links> Menu_Links { get; set; }
        public virtual DbSet<Menus> Menus { get; set; }
        public virtual DbSet<ModParam> ModParam { get; set; }
        public virtual DbSet<ModParamUserValue> ModParamUserValue { get; set; }
        public virtual DbSet<ModParamValue> ModParamValue { get; set; }
        public virtual DbSet<Rssfeed> Rssfeed { get; set; }
        public virtual DbSet<RssFeedStatus> RssFeedStatus { get; set; }
        public virtual DbSet<RssNewStatus> RssNewStatus { get; set; }
        public virtual DbSet<User_Domain_Links> User_Domain_Links { get; set; }
        public virtual DbSet<User_Domains> User_Domains { get; set; }
        public virtual DbSet<Users> Users { get; set; }
        public virtual DbSet<Version> Version { get; set; }
        public virtual DbSet<Rights> Rights { get; set; }
        public virtual DbSet<UserDomainRights> UserDomainRights { get; set; }
        public virtual DbSet<UserRights> UserRights { get; set; }
        public virtual DbSet<zalviroSecureLock> zalviroSecureLock { get; set; }
        public virtual DbSet<LastDocuments> LastDocuments { get; set; }
        public virtual DbSet<LastExports> LastExports { get; set; }
        public virtual DbSet<HomePages> HomePages { get; set; }
        public virtual DbSet<Passwords> Passwords { get; set; }
        public virtual DbSet<DDI> DDI { get; set; }
    
        public virtual int Purge_Alert(string table_name, string column_name, Nullable<int> nb_days_to_purge)
        {
            // A null argument still yields a parameter, typed as string with no value, so the
            // function always receives all three parameters; every wrapper below uses the same
            // pattern.
            var table_nameParameter = table_name != null ?
                new ObjectParameter("table_name", table_name) :
                new ObjectParameter("table_name", typeof(string));
    
            var column_nameParameter = column_name != null ?
                new ObjectParameter("column_name", column_name) :
                new ObjectParameter("column_name", typeof(string));
    
            var nb_days_to_purgeParameter = nb_days_to_purge.HasValue ?
                new ObjectParameter("nb_days_to_purge", nb_days_to_purge) :
                new ObjectParameter("nb_days_to_purge", typeof(int));
    
            // Parameter names must match the function import's parameter names, and the returned
            // int is whatever ExecuteFunction reports for the call.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("Purge_Alert", table_nameParameter, column_nameParameter, nb_days_to_purgeParameter);
        }
    
        public virtual int PurgeRssfeed(Nullable<System.DateTime> before)
        {
            // A null Before becomes a typed DateTime parameter with no value; the argument is not
            // dropped.
            var beforeParameter = before.HasValue ?
                new ObjectParameter("Before", before) :
                new ObjectParameter("Before", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("PurgeRssfeed", beforeParameter);
        }
    
        public virtual int PurgeRssNewStatus(string rssIDs)
        {
            var rssIDsParameter = rssIDs != null ?
                new ObjectParameter("RssIDs", rssIDs) :
                new ObjectParameter("RssIDs", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("PurgeRssNewStatus", rssIDsParameter);
        }
    
        /// <summary>
        /// All four values travel as strings whatever the column's type, so callers pass key values
        /// in their text form.
        /// </summary>
        public virtual int UpdatePrimaryKeyValue(string table_name, string column_name, string old_value, string new_value)
        {
            var table_nameParameter = table_name != null ?
                new ObjectParameter("table_name", table_name) :
                new ObjectParameter("table_name", typeof(string));
    
            var column_nameParameter = column_name != null ?
                new ObjectParameter("column_name", column_name) :
                new ObjectParameter("column_name", typeof(string));
    
            var old_valueParameter = old_value != null ?
                new ObjectParameter("old_value", old_value) :
                new ObjectParameter("old_value", typeof(string));
    
            var new_valueParameter = new_value != null ?
                new ObjectParameter("new_value", new_value) :
                new ObjectParameter("new_value", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("UpdatePrimaryKeyValue", table_nameParameter, column_nameParameter, old_valueParameter, new_valueParameter);
        }
    
        public virtual ObjectResult<SelectAllRssfeed_Result> SelectAllRssfeed()
        {
            // Rows stream from the store as the ObjectResult is enumerated, and it can be
            // enumerated only once.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<SelectAllRssfeed_Result>("SelectAllRssfeed");
        }
    
        /// <summary>
        /// The user's feeds: those published to everyone, to one of his groups (groups: ';'-separated) or to him,
        /// the latest first, the first tOPN (all when null), with his Browsed/Hidden marks. (The SQL Server schema
        /// held this as a stored procedure; the SQLite schema holds none, so the context reads it.)
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<SelectRssfeed_Result> SelectRssfeed(string groups, string user, Nullable<int> tOPN)
        {
            // Splits on ';' or ',', trims each name and drops blanks: " a; b,,c " gives a, b, c,
            // and null gives an empty array.
            Func<string, string[]> names = list => (list ?? string.Empty).Split(';', ',').Select(n => n.Trim()).Where(n => n.Length > 0).ToArray();
            string[] userGroups = names(groups);
            // Only this user's status rows are fetched, with the filter run in the database, and
            // they are loaded once for use in the lookup below.
            var marks = RssFeedStatus.Where(status => status.User == user).ToList();
            // ToList loads every feed, so the name-splitting filter runs in memory. A feed with
            // empty Groups and Users is visible to all users. For example, Groups "Sales" matches
            // user groups "sales;hr" because the comparison ignores case.
            var feeds = Rssfeed.ToList()
                .Where(feed => names(feed.Groups).Length == 0 && names(feed.Users).Length == 0
                    || names(feed.Groups).Intersect(userGroups, StringComparer.OrdinalIgnoreCase).Any()
                    || names(feed.Users).Contains(user, StringComparer.OrdinalIgnoreCase))
                .OrderByDescending(feed => feed.Pubdate)
                .Select(feed =>
                {
                    // If several marks share this RssID, the first one is used; with no mark,
                    // Browsed and Hidden are both false.
                    var mark = marks.FirstOrDefault(status => status.RssID == feed.RssID);
                    return new SelectRssfeed_Result { RssID = feed.RssID, Pubdate = feed.Pubdate, Title = feed.Title, Link = feed.Link, Description = feed.Description, ImageUrl = feed.ImageUrl, Category = feed.Category, Browsed = mark != null && mark.Browsed, Hidden = mark != null && mark.Hidden };
                });
            // A tOPN of 0 or less yields no feeds; ToList runs the query once, so callers get a
            // finished list.
            return (tOPN.HasValue ? feeds.Take(tOPN.Value) : feeds).ToList();
        }
    }
}
