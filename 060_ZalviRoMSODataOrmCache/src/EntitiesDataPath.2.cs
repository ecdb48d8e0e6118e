/*
 * Database row that links one cached parameter set to the file holding its data, with the creation
 * time and TTL that DataCache uses to decide expiry.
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
