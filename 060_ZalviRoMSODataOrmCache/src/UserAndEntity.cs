/*
 * Mapped join record between one user and one entity that owns the EntitiesParametersValue rows
 * for that pair; the constructor starts that collection empty, so new instances can be filled
 * directly.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    public class UserAndEntity
    {
        public UserAndEntity()
        {
            this.EntitiesParametersValues = new HashSet<EntitiesParametersValue>();
        }
    
        public int ID { get; set; }
        public int User_ID { get; set; }
        public int Entity_ID { get; set; }
    
        public virtual ICollection<EntitiesParametersValue> EntitiesParametersValues { get; set; }
        public virtual User User { get; set; }
        public virtual Entity Entity { get; set; }
    }
}
