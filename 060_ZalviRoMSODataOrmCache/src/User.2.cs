/*
 * Entity Framework class for a user row, tied to one Machine through Machine_ID and linked to
 * entities through UserAndEntity rows, whose collection starts empty.
 */
namespace ZalviRo.MS.OData.OrmCache
{
    using System.Collections.Generic;
    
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
