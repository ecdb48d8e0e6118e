/*
 * Entity Framework row class for an association between two entity rows. It holds the two entity
 * keys, a multiplicity code and navigation properties, and the constructor starts Relations as an
 * empty set so new instances never hold a null collection.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    public partial class Association
    {
        public Association()
        {
            Relations = new HashSet<Relation>();
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public int SourceEntity_ID { get; set; }
        public int TargetEntity_ID { get; set; }
        public short Multiplicity { get; set; }

        public virtual Entity Entity { get; set; }
        public virtual Entity Entity1 { get; set; }
        public virtual ICollection<Relation> Relations { get; set; }
    }
}
