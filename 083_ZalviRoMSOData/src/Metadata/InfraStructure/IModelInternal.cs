/*
 * Gives access to an EDM model and its entity container: finding or optionally auto-creating
 * entity types, and adding or finding their entity sets.
 */
using Microsoft.Data.Edm.Library;

namespace ZalviRo.MS.OData.Metadata.InfraStructure
{
    public interface IModelInternal
    {
        EdmEntityType GetEdmEntityType(string entityName, bool autoCreate = false, bool throwIfNotFound = true);
        EdmModel EdmModel { get; }
        EdmEntityContainer Container { get; }
        EdmEntitySet AddEntityInContainer(EdmEntityType edmEntity);
        EdmEntitySet GetEdmEntitySet(EdmEntityType edmEntity);
    }
}
