/*
 * Holds the state of one walk for SqlBrowser and SqlSelectListBrowser: the argument helper, the
 * map from query-level paths to collected tables and fields, and the TablesFieldsAndCriterias of
 * the level being walked.
 */
using ZalviRo.D7Sql;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;

namespace ZalviRo.D7Sql.Arguments.Parameters
{
    internal class SqlBrowserEnv : ZalviRo.D7Sql.SqlBrowserEnv
    {
        protected IArgumentsHelper argumentHlp = null;
        public MapLevelInSqlToTablesFieldsAndCriterias MapLevel2FieldsAndCriterias = null;

        public TablesFieldsAndCriterias CurrentFieldsAndCriterias { get; set; }
        public IArgumentsHelper ArgumentHlp
        {
            get { return argumentHlp; }
        }

        public SqlBrowserEnv(IArgumentsHelper argumentHlp)
        {
            this.argumentHlp = argumentHlp;
        }
    }
}
