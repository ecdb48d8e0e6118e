/*
 * Holds the results for one level of the WHERE walk in string and prefix lists: table names and
 * aliases, selected fields with prefixes and aliases, and equality criteria. The browser adds to
 * LeftFieldEqualPredicat, LeftFieldEqualPredicatTable and LeftFieldEqualPredicatPrefix together.
 * RightFieldEqualPredicat gets either a value directly or a placeholder that is later replaced by
 * a JSON array.
 */
using System;
using System.Collections.Generic;
using ZalviRo.SqlCells.Wrapper;

namespace ZalviRo.Web.Services.Client.Data.D7Sql.Parameters
{
    public class TableFieldsAndCriterias : IDisposable
    {
        public TableFieldsAndCriterias()
        {
            TableNames = new List<string>();
            TableAliases = new List<string>();

            SelectedFieldsPrefix = new List<SubCellsHolder>();
            SelectedFields = new List<string>();
            SelectedFieldsAliases = new List<string>();

            LeftFieldEqualPredicat = new List<string>();
            LeftFieldEqualPredicatPrefix = new List<SubCellsHolder>();
            LeftFieldEqualPredicatTable = new List<string>();

            RightFieldEqualPredicat = new List<string>();
        }

        public List<string> TableNames { get; set; }
        public List<string> TableAliases { get; set; }

        public List<SubCellsHolder> SelectedFieldsPrefix { get; set; }
        public List<string> SelectedFields { get; set; }
        public List<string> SelectedFieldsAliases { get; set; }

        public List<SubCellsHolder> LeftFieldEqualPredicatPrefix { get; set; }
        public List<string> LeftFieldEqualPredicatTable { get; set; }
        public List<string> LeftFieldEqualPredicat { get; set; }
        public List<string> RightFieldEqualPredicat { get; set; }

        /// <summary>
        /// Does nothing here; it is virtual so subclasses can add cleanup.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
