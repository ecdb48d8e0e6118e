/*
 * Database row describing a cached entity inside a namespace, with its columns, its associations
 * and an optional caching rule.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    using System;
    using System.Collections.Generic;
    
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
        /// <summary>
        /// Bit flags; DataCache tests the EntityFlags.Global bit to share cached data across all
        /// users.
        /// </summary>
        public int Flags { get; set; }
        public Nullable<System.DateTime> CreationTimeUTC { get; set; }
        public string Description { get; set; }
    
        public virtual ICollection<Association> Associations { get; set; }
        public virtual ICollection<Association> Associations1 { get; set; }
        /// <summary>
        /// May be null; ToCachingBehavior then falls back to the default caching behavior.
        /// </summary>
        public virtual CachingRule CachingRule { get; set; }
        public virtual ICollection<Column> Columns { get; set; }
        public virtual NameSpace NameSpace { get; set; }
        public virtual ICollection<UserAndEntity> UserAndEntities { get; set; }
    }
}
