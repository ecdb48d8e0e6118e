/*
 * Supplies the application path and looks up entity type metadata for a namespace.
 */
using ZalviRo.MS.OData.Metadata;
using System.Collections.Generic;

namespace ZalviRo.MS.OData.Provider
{
    public interface IContext
    {
        string ApplicationPath { get; }
        IList<IEntityTypeInfo> LookupEntityTypeInfo(string nameSpace);
    }
}
