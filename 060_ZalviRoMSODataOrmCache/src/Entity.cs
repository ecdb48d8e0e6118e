/*
 * Mapped record for one cached entity in a namespace, linking its caching rule, columns, user
 * links and two association collections. The constructor fills every collection with an empty
 * HashSet, so code can add to a new instance before anything is loaded. Schemas rewrites Flags,
 * the modification times and CachingRule_ID whenever a schema is stored.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    public class Entity
    {
        public Entity()
        {
            this.Associations = new HashSet<Association>();
            this.Associations1 = new HashSet<Association>();
            this.Columns = new HashSet<Column>();
            this.UserAndEntities = new HashSet<UserAndEntity>();
        }
    
        public int ID { get; set; }
        public int NameSpace_ID { get; set; }
        public Nullable<int> CachingRule_ID { get; set; }
        public string Name { get; set; }
        public int Flags { get; set; }
        public Nullable<System.DateTime> CreationTimeUTC { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// When a new query modification time arrives, Schemas moves the old ModificationTime here,
        /// or copies the new time here if none was stored.
        /// </summary>
        public Nullable<System.DateTime> PreviousModificationTime { get; set; }
        public Nullable<System.DateTime> ModificationTime { get; set; }
    
        public virtual ICollection<Association> Associations { get; set; }
        public virtual ICollection<Association> Associations1 { get; set; }
        public virtual CachingRule CachingRule { get; set; }
        public virtual ICollection<Column> Columns { get; set; }
        public virtual NameSpace NameSpace { get; set; }
        public virtual ICollection<UserAndEntity> UserAndEntities { get; set; }
    }
}
