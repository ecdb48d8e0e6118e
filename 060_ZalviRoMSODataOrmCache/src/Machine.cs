/*
 * Mapped record for a machine that owns namespaces and users; the constructor starts both
 * collections empty on a new instance.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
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
