/*
 * Mapped record for a user on one machine, linked to entities through UserAndEntity rows; the
 * constructor starts that collection empty.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    public class User
    {
        public User()
        {
            this.UserAndEntities = new HashSet<UserAndEntity>();
        }
    
        public int ID { get; set; }
        public int Machine_ID { get; set; }
        public string Name { get; set; }
    
        public virtual Machine Machine { get; set; }
        public virtual ICollection<UserAndEntity> UserAndEntities { get; set; }
    }
}
