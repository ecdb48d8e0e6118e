/*
 * Numeric codes for model cell kinds, each deeper in a SQL FROM list; Other is zero.
 */
using DDIXLib;

namespace ZalviRo.Data.Ddi.IDdi.BuilderModel
{
    public enum ModelCellType
    {
        Other = 0,
        clSQLFromList = 1,
        clSQLFromList_TablePathWithAlias = 2,
        clSQLFromList_TablePathWithAlias_PathElementList = 3,
        clSQLFromList_TablePathWithAlias_PathElementList_Identifier = 4
    }
}
