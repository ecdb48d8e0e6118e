/*
 * Supplies entity type descriptions and builds the metadata model.
 */
using ZalviRo.MS.OData.Metadata;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public interface IMetadataProvider
    {
        IEntityTypeInfo[] EntitiesTypeInfo { get; }

        Model GetModel();
    }
}
