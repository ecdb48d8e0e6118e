/*
 * One row per user-entity link and SHA1 of parameter values. ParametersValues keeps the bracketed
 * text form, and EntitiesDataPaths starts empty, though DataCache reads only the first path.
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

    public string ParametersValues { get; set; }


    public virtual ICollection<EntitiesDataPath> EntitiesDataPaths { get; set; }

    public virtual UserAndEntity UserAndEntity { get; set; }

}

}
