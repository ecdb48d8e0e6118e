/*
 * Read-only pair naming a namespace and an entity within it.
 */
namespace ZalviRo.MS.OData.Provider
{
    public interface INameSpaceAndEntityName
    {
        string NameSpace { get; }
        string EntityName { get; }
    }
}
