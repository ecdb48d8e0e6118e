/*
 * Declares the storage contract. An implementation predicts where an entity's data will go from
 * its name and parameter values, stores rows and returns a key, then reads or removes the data by
 * that key.
 */
using ZalviRo.MS.OData.Data.Serialization;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Data.Storage.InfraStructure;

namespace ZalviRo.MS.OData.Data.Storage
{
    public interface IDataWriter
    {
        RelativePathAndParametersKey PredictRelativePathAndParametersSHA1 (string entityName, IEntityParametersValues entityParametersValues);

        RelativePathParametersKeyAndFileName StoreData(IRowsProvider rowsProvider, string nameSpace, string entityName, IEntityParametersValues entityParametersValues);

        void RemoveData(string nameSpace, RelativePathAndFileName relativePathAndFileName);

        IRowsProvider GetData(string nameSpace, RelativePathAndFileName relativePathAndFileName);
    }
}
