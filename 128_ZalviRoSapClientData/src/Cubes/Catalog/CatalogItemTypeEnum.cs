using GenericTableTypeEnum = ZalviRo.Data.Catalog.Generic.TableTypeEnum;
using SapTableTypeEnum = ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum;

namespace ZalviRo.Sap.Client.Data.Cubes.Catalog
{
    /// <summary>
    /// The kinds of cube catalog items whose columns the cube ColumnsBrowser lists, each equal to
    /// the table type that the cube TablesBrowser gives that item. The element lists for editing
    /// have no table of their own in the catalog yet.
    /// </summary>
    public enum CatalogItemTypeEnum
    {
        DataCube                                        = SapTableTypeEnum.Mdx,
        ArtificialLevelBexVariables                     = GenericTableTypeEnum.Parameters,
        ArtificialLevelBexQueryVariable                 = GenericTableTypeEnum.ParameterVirtualTable,
        ArtificialLevelBexQueryDimension                = SapTableTypeEnum.ParameterVirtualTableDimensionOfQuery,
        ArtificialLevelBexQueryDimensionHierarchy       = SapTableTypeEnum.ParameterVirtualTableDimensionHierarchyOfQuery,
        ArtificialLevelMdxQueryDimension                = SapTableTypeEnum.ParameterVirtualTableDimensionOfCube,
        ArtificialLevelMdxQueryDimensionHierarchy       = SapTableTypeEnum.ParameterVirtualTableDimensionHierarchyOfCube,
        ArtificialLevelBexQueryElements                 = SapTableTypeEnum.Dimension,
        ArtificialLevelMdxElements                      = 2000000,
        ArtificialLevelBexQueryElementsForEdit,
        ArtificialLevelBexQueryDimensionElementsForEdit
    }
}
