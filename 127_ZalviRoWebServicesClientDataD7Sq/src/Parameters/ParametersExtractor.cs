/*
 * Runs the parameter-collecting SQL browser on the cell returned by CreateCopy, not on the
 * argument, and keeps the per-level map of tables, fields and aliases it fills. Each Browse call
 * replaces that map, and before the first call the property returns null.
 */
using ZalviRo.SqlCells.Wrapper;
using System.Collections.Generic;

namespace ZalviRo.Web.Services.Client.Data.D7Sql.Parameters
{
    public class ParametersExtractor
    {
        Dictionary<string, TableFieldsAndCriterias> mapLevel2FieldsAndCriterias;

        public CellHolder Browse(CellHolder cell)
        {
            var newCell = cell.CreateCopy();
            SqlBrowser sqlBrowser = new SqlBrowser();
            mapLevel2FieldsAndCriterias = new Dictionary<string, TableFieldsAndCriterias>();
            newCell = sqlBrowser.Browse(newCell, mapLevel2FieldsAndCriterias);
            return newCell;
        }

        public Dictionary<string, TableFieldsAndCriterias> MapLevel2FieldsAndCriterias { get { return mapLevel2FieldsAndCriterias; } }
    }
}
