/*
 * Entity Framework row class for one column of an entity row: its name, type code, length, scale,
 * nullability, position, key index and description. It also holds the owning Entity and two
 * Relation collections, and the constructor creates both empty.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    using System;
    using System.Collections.Generic;
    
    public partial class Column
    {
        public Column()
        {
            this.Relations = new HashSet<Relation>();
            this.Relations1 = new HashSet<Relation>();
        }
    
        public long ID { get; set; }
        public int Entity_ID { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public int Length { get; set; }
        public int Scale { get; set; }
        public bool Nullable { get; set; }
        public int ColNo { get; set; }
        public int KeyIndex { get; set; }
        public string Description { get; set; }
    
        public virtual Entity Entity { get; set; }
        public virtual ICollection<Relation> Relations { get; set; }
        public virtual ICollection<Relation> Relations1 { get; set; }
    }
}
