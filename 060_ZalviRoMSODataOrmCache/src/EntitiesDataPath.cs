/*
 * Records where one cached result lives, as RelativePath and FileName, with CreationTimeUTC,
 * TTLInSeconds and PathType; an empty RelativePath means no data yet, and a TTL of 0 forces
 * expiry.
 */
using System;

namespace ZalviRo.MS.OData.OrmCache
{
    using System;
    
public class EntitiesDataPath
{

    public long ID { get; set; }

    public long EntityParametersValues_ID { get; set; }

    public string RelativePath { get; set; }

    public string FileName { get; set; }

    public Nullable<int> TTLInSeconds { get; set; }

    public Nullable<int> PathType { get; set; }

    public Nullable<System.DateTime> CreationTimeUTC { get; set; }


    public virtual EntitiesParametersValue EntitiesParametersValue { get; set; }

}

}
