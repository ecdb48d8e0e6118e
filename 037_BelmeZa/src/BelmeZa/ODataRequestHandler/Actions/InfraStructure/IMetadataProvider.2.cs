/*
 * Supplies an OData metadata model together with an array of entity type descriptions.
 */
using ZalviRo.MS.OData.Metadata;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
  public interface IMetadataProvider
  {
    Model GetModel();
    IEntityTypeInfo[] EntitiesTypeInfo { get; } 
  }
}
