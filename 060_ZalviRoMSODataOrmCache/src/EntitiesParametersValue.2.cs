/*
 * Database row for one parameter set of one user-and-entity link, identified by the SHA1 of the
 * parameter values and owning the data path rows.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    using System.Collections.Generic;
    
    public class EntitiesParametersValue
    {
        public EntitiesParametersValue()
        {
            this.EntitiesDataPaths = new HashSet<EntitiesDataPath>();
        }
    
        public long ID { get; set; }
        public int UserAndEntity_ID { get; set; }
        public byte[] ParametersValuesSHA1 { get; set; }
        /// <summary>
        /// Text form of the parameters in square brackets, written by DataCache on store.
        /// </summary>
        public string ParametersValues { get; set; }
    
        public virtual ICollection<EntitiesDataPath> EntitiesDataPaths { get; set; }
        public virtual UserAndEntity UserAndEntity { get; set; }
    }
}
