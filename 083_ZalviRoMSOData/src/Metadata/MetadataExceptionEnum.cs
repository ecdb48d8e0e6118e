/*
 * Metadata error codes, such as missing namespaces or entities and duplicate associations; Zero is
 * 0.
 */
namespace ZalviRo.MS.OData.Metadata
{
    public enum MetadataExceptionEnum {
        Zero = 0,
        Generic,
        NameSpaceNotFound,
        DatabaseNameSpaceNotFound,
        EntityNotFound,
        CachedEntityNotAvailable,
        AutoCreationNotEnabled,
        DuplicateAssociation,
        DuplicateAssociationField
    };
}
