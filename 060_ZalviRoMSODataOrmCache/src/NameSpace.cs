/*
 * Mapped record for a namespace on one machine, grouping its entities; Schemas.GetSchemas walks
 * Entities to list each entity's type info.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    public class NameSpace
    {
        public NameSpace()
        {
            this.Entities = new HashSet<Entity>();
        }
    
        public int ID { get; set; }
        public int Machine_ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    
        public virtual Machine Machine { get; set; }
        public virtual ICollection<Entity> Entities { get; set; }
    }
}
