/*
 * Database row for a namespace on one machine, grouping the entities whose data is cached.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    using System.Collections.Generic;
    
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
    
        public virtual ICollection<Entity> Entities { get; set; }
        public virtual Machine Machine { get; set; }
    }
}
