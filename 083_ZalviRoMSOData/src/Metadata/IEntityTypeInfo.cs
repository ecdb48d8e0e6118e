/*
 * Describes an entity type's metadata (name, timestamps, fields, named associations, caching
 * behavior and flags) and converts it to an EDM entity type under a namespace, optionally through
 * an IModelInternal.
 */
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Metadata.InfraStructure;
using Microsoft.Data.Edm.Library;
using System;
using System.Collections.Generic;

namespace ZalviRo.MS.OData.Metadata
{
    /// <summary>
    /// Bit values: Zero means no flag, GloballyCachedData is 0x1.
    /// </summary>
    public enum EntityFlags { Zero = 0, GloballyCachedData = 0x1 }

    public interface IEntityTypeInfo
    {
        string Name { get; set; }
        DateTime? CreationTimeUTC { get; set; }
        DateTime? QueryModificationTime { get; set; }
        IList<IFieldInfo> Fields { get; set; }
        IDictionary<string, Association> Associations { get; set; }
        string EncodedName { get; set; }

        EntityFlags EntityFlags { get; set; }

        ICachingBehavior CachingBehavior { get; set; }
        
        EdmEntityType ToEdmEntityType(string nameSpace, IModelInternal iGetEdmEntityType = null);
        
        string ToString();
    }
}
