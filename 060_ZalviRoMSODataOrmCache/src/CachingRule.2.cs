/*
 * Entity Framework row class for a caching rule that names an assembly, a type name and a
 * parameter text. The constructor starts Entities empty so a new rule has a usable collection.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    using System.Collections.Generic;
    
    public partial class CachingRule
    {
        public CachingRule()
        {
            this.Entities = new HashSet<Entity>();
        }
    
        public int ID { get; set; }
        public string Description { get; set; }
        public string Assembly { get; set; }
        public string TypeName { get; set; }
        public string Parameters { get; set; }
    
        public virtual ICollection<Entity> Entities { get; set; }
    }
}
