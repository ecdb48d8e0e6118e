/*
 * Parses a request URI into its namespace and entity name.
 */
using System;

namespace ZalviRo.MS.OData.Provider
{
    public interface IProvider
    {
        INameSpaceAndEntityName ParseUri(Uri uri);
    }
}
