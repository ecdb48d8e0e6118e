/*
 * Contract for saving row data under a path derived from an entity name and a hash of its
 * parameter values, then reading or removing it again by namespace, relative path and file name.
 */
using ZalviRo.MS.OData.Data.Caching;

namespace ZalviRo.MS.OData.Data.Storage
{
    public interface IDataWriter
    {
        InfraStructure.RelativePathAndParametersKey PredictRelativePathAndParametersSHA1(string entityName, IEntityParametersValues entityParametersValues);
        InfraStructure.RelativePathParametersKeyAndFileName StoreData(IRowsProvider rowsProvider, string nameSpace, string entityName, IEntityParametersValues entityParametersValues);

        void RemoveData(string nameSpace, InfraStructure.RelativePathAndFileName relativePathAndFileName);
        IRowsProvider GetData(string nameSpace, InfraStructure.RelativePathAndFileName relativePathAndFileName);
    }
}
