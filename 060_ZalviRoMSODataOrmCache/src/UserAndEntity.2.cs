/*
 * Join row linking one User to one Entity through User_ID and Entity_ID. It carries
 * EntitiesParametersValue rows, and the constructor starts that collection empty instead of null.
 */
namespace ZalviRo.MS.OData.OrmCache
{
    using System.Collections.Generic;
    
    public class UserAndEntity
    {
        public UserAndEntity()
        {
            this.EntitiesParametersValues = new HashSet<EntitiesParametersValue>();
        }
    
        public int ID { get; set; }
        public int User_ID { get; set; }
        public int Entity_ID { get; set; }
    
        public virtual Entity Entity { get; set; }
        public virtual ICollection<EntitiesParametersValue> EntitiesParametersValues { get; set; }
        public virtual User User { get; set; }
    }
}
