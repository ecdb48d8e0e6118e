/*
 * Collects argument usage from a cell tree into a per-level map. Browse works on a copy of the
 * input and lets a SqlBrowser fill a fresh MapLevelInSqlToTablesFieldsAndCriterias. It then
 * reworks every level before returning the browsed copy, and the map is read afterwards through
 * MapLevel2FieldsAndCriterias.
 */
using ZalviRo.D7Sql.Arguments.Values;
using ZalviRo.Data;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;

namespace ZalviRo.D7Sql.Arguments.Parameters
{
    /// <summary>
    /// The extractor of parameters inside a Cell Structure
    /// </summary>
    public class ParametersExtractor
    {
        private MapLevelInSqlToTablesFieldsAndCriterias mapLevel2FieldsAndCriterias;
        private IArgumentsHelper argumentHlp;
        private bool ignoreFieldsWithoutAlias;

        /// <summary>
        /// Constructor
        /// </summary>
        public ParametersExtractor(IArgumentsHelper argumentHlp = null)
        {
            // Without a helper, IArgumentsHelperImpl decides which paths count as arguments.
            if (argumentHlp == null)
            {
                argumentHlp = new IArgumentsHelperImpl();
            }
            this.argumentHlp = argumentHlp;
        }

        public CellHolder Browse(CellHolder cell)
        {


            CellHolder newHolder = cell.CreateCopy();
            SqlBrowser browser = new SqlBrowser(argumentHlp);
            // Each call starts a new map, so the results of an earlier Browse are replaced rather
            // than added to.
            this.mapLevel2FieldsAndCriterias = new MapLevelInSqlToTablesFieldsAndCriterias();
            newHolder = browser.Browse(newHolder, mapLevel2FieldsAndCriterias);
            // Rework runs only after the whole tree has been browsed, so it sees the entries from
            // every level.
            mapLevel2FieldsAndCriterias.ReworkData(argumentHlp, ignoreFieldsWithoutAlias);

            return newHolder;
        }

        /// <summary>
        /// The result of the extraction. implementation of a 'level in SQL --> TableMappingFieldsAndCriterias'.
        /// </summary>
        public MapLevelInSqlToTablesFieldsAndCriterias MapLevel2FieldsAndCriterias
        {
            // Stays null until Browse has run.
            get { return mapLevel2FieldsAndCriterias; }
        }

    }

    internal class TESTBROWSER : CellHolderBrowser
    {

        protected override CellHolder ManageCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {
            oneCellHolderData.ProcessSubCells = false;
            return CellHolder.CreateCellAsIs("NEW RETCELL IN TESTBROWSER");
        }

    }
}
