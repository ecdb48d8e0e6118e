using GenericTableTypeEnum = ZalviRo.Data.Catalog.Generic.TableTypeEnum;
using SapTableTypeEnum = ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum;

namespace ZalviRo.Sap.Client.Data.Rfc.Catalog
{
    /// <summary>
    /// The kinds of RFC catalog items whose columns the RFC ColumnsBrowser lists, each equal to the
    /// table type that the RFC TablesBrowser gives that item.
    /// </summary>
    public enum RFCcatalogTypeOfObject
    {
        FUNCTION            = SapTableTypeEnum.Rfc,
        Table               = SapTableTypeEnum.Table,
        FunctionRfc         = SapTableTypeEnum.VirtualOutputRfcStructParamTable,
        Structure           = SapTableTypeEnum.RfcExportedOrChangedValuesTable,
        FUNCTION_IMPORT     = SapTableTypeEnum.VirtualRfcExportedValuesTable,
        FunctionChanging    = SapTableTypeEnum.VirtualRfcChangedValuesTable,
        FUNCTION_EXPORT     = GenericTableTypeEnum.Parameters
    }
}
