/*
 * Adds a connection-string constructor and a SaveChanges override to the context. Before each
 * save, the override reports every data path that is pending deletion to OnEntityPathDeleted
 * subscribers, and then commits.
 */
using System.Linq;

using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using ZalviRo.Core.Security.Principal;

namespace ZalviRo.MS.OData.OrmCache
{
    partial class CnDODataEntities
    {
        /// <summary>
        /// DbContext accepts either a full connection string or a "name=" reference here.
        /// </summary>
        public CnDODataEntities(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Handlers run before the delete is committed, so they fire even if base.SaveChanges then
        /// fails.
        /// </summary>
        public override int SaveChanges()
        {
            // With no subscribers the change tracker is not scanned.
            if (OnEntityPathDeleted != null)
            {
                var x = from data in ChangeTracker.Entries()
                        where data.State == EntityState.Deleted && data.Entity is EntitiesDataPath
                        select data.Entity;
                foreach (var path in x.Select(data => data as EntitiesDataPath))
                {
                    var user = path.EntitiesParametersValue.UserAndEntity.User.Name;

                    var eventArgs = new EntityPathDeletedArgs()
                    {
                        Path = path.RelativePath,
                        PathType = path.PathType
                    };

                    OnEntityPathDeleted(this, eventArgs);
                }
            }

            return base.SaveChanges();

        }

        /// <summary>
        /// Calls the base save directly, so OnEntityPathDeleted is not raised.
        /// </summary>
        public int SaveChanges_FOR_DEBUG_LINE_TO_REMOVE()
        {
            return base.SaveChanges();
        }
    }
}
