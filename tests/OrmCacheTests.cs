using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;
using ZalviRo.TabularData.OrmCache;
using ZalviRo.TabularData.OrmCache.Config;

namespace Backend.Tests
{
    /// <summary>
    /// 133's result cache on SQLite (the tests' connectionStrings entry ZalviRoWebServicesEntities).
    /// </summary>
    [Collection("Entity Framework")] // two EF6 code-first models built at once (DbModelBuilder) were seen to abort Mono (class.c): one at a time
    public class OrmCacheTests
    {
        /// <summary>An entity's rows as the cache's caller hands them over (041's OrmCacheHelper does the same).</summary>
        private class Entity : IOrmCacheHelper
        {
            public int Reads;
            public string SourcePath => "Sales.Customers";
            public int TTLInMinutes => 30;
            public Scope Scope => Scope.User;

            public IDataReader GetDataReader()
            {
                Reads++;
                var table = new DataTable();
                table.Columns.Add("id", typeof(int));
                table.Columns.Add("name", typeof(string));
                table.Rows.Add(1, "Ada");
                table.Rows.Add(2, "Bob");
                return table.CreateDataReader();
            }

            public byte[] GetUniqueIdentifier(string user, Scope? scope = null)
            {
                using (var sha1 = SHA1.Create())
                    return sha1.ComputeHash(Encoding.UTF8.GetBytes(ToString(user, scope)));
            }

            public string ToString(string user, Scope? scope = null) => SourcePath + "\n" + (scope ?? Scope) + ":" + user;
        }

        private static List<string> Rows(IDataReader reader)
        {
            var rows = new List<string>();
            using (reader)
                while (reader.Read())
                    rows.Add(reader["id"] + " " + reader["name"]);
            return rows;
        }

        [Fact]
        public void EntityRowsAreStoredOnceAndFoundInTheCache()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ormcache.tests.db"));
            var cache = new Cache(new OrmCacheConfig { Connection = new ConnectionSettings { Catalog = "main" } });
            var entity = new Entity();

            Assert.Equal(new[] { "1 Ada", "2 Bob" }, Rows(cache.LookupEntityData(entity, null, null)));
            Assert.Equal(new[] { "1 Ada", "2 Bob" }, Rows(cache.LookupEntityData(entity, null, null)));
            Assert.Equal(1, entity.Reads);
        }

        [Fact]
        public void PeriodicCleanupGoesOnAfterAFailedRunBesideAUserOne()
        {
            // The cache's Windows account can't be logged on here, so each cleanup fails (before the database).
            var config = new OrmCacheConfig { Cleanup = new CleanupSettings { IntervalInMinutes = 1 }, Connection = new ConnectionSettings { Catalog = "main", WindowsUserID = "nobody" } };
            using (var gc = new GarbageCollectorInternal())
            {
                DateTime started = DateTime.Now;
                gc.Start(config);
                var schedules = (SortedList<DateTime, bool>)typeof(GarbageCollectorInternal).GetField("_schedules", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gc);
                // The worker puts its first run, due at once, in the list without the list's lock: the user's run comes after it.
                Assert.True(SpinWait.SpinUntil(() => { lock (schedules) return schedules.Count > 0; }, 30000));
                Assert.True(gc.ScheduleCleanup(started.AddSeconds(50), true)); // a user's run, some 10 s before the next periodic one
                // The first periodic run fails; the next one, a minute later, is scheduled all the same.
                Assert.True(SpinWait.SpinUntil(() => { lock (schedules) return System.Linq.Enumerable.Any(schedules, s => !s.Value && s.Key > started.AddSeconds(30)); }, 30000));
            }
        }
    }
}
