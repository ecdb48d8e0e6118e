/*
 * Adds to the shared namespace and entity-name pair the escaped path that Provider rebuilds for
 * OData parsing.
 */
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.Providers.Memory;
using d7vnrtEXLib;

namespace ZalviRo.MS.OData.Provider.RENRINO
{
    public class NameSpaceAndEntityName : ZalviRo.MS.OData.Provider.NameSpaceAndEntityName, ZalviRo.MS.OData.Provider.INameSpaceAndEntityName
    {
        public string PathForODataParser { get; set; }
    }
}
