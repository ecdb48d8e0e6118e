/*
 * Database row for a machine, identified by name, that owns namespaces and users so cached data is
 * kept separate per host.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    using System.Collections.Generic;
    
    public class Machine
    {
        public Machine()
        {
            this.NameSpaces = new HashSet<NameSpace>();
            this.Users = new HashSet<User>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<NameSpace> NameSpaces { get; set; }
        public virtual ICollection<User> Users { get; set; }
    }
}
