using ZalviRo.D7Sql.Arguments.Values;
using ZalviRo.SqlCells.Wrapper;

namespace ZalviRo.D7Sql.Arguments.Parameters
{
    public partial class TablesFieldsAndCriterias
    {
        /// <summary>
        /// Adds one WHERE equality's field: its name, the table owning it and its path prefix, at the
        /// same index in the three lists.
        /// </summary>
        public void AddLeftFieldEqualPredicat(string field, string table, SubCellsHolder prefix)
        {
            LeftFieldEqualPredicat.Add(field);
            LeftFieldEqualPredicatTable.Add(table);
            LeftFieldEqualPredicatPrefix.Add(prefix);
        }

        /// <summary>
        /// Adds the value the field last added by AddLeftFieldEqualPredicat must equal.
        /// </summary>
        public void AddRightFieldEqualPredicat(IValue value)
        {
            RightFieldEqualPredicat.Add(value);
        }
    }
}
