using System.Collections.Generic;
using Xunit;
using ZalviRo.D7Sql.Wrapper;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;

namespace Backend.Tests
{
    public class SqlCellsTests
    {
        /// <summary>
        /// Drops each "=" predicate on a column named "arg", the way the argument extractors do.
        /// </summary>
        private class DropArgumentPredicates : CellHolderBrowser
        {
            public List<string> Columns = new List<string>();

            protected override CellHolder ManageCell(CellHolderBrowserEnv env, OneCellHolderData data, CellHolder cell)
            {
                if (cell.IsKindOf("clSQLColumnPath"))
                {
                    Columns.Add(cell.clSQLColumnPath_GetName());
                }
                if (cell.IsKindOf("clSQLPredicatBinaryOperator") && cell.GetSubCells()[0].clSQLColumnPath_GetName() == "arg")
                {
                    data.ProcessSubCells = false;
                    return CellHolder.CreateCell("clSQLIgnore");
                }
                return cell;
            }
        }

        [Fact]
        public void SelectWithWhereIsWalkedAndRewritten()
        {
            CellHolder select;
            using (var parser = new Parser())
            {
                select = parser.GetFirstSelect("SELECT t.x, y AS z FROM tab t WHERE t.arg = 5 AND t.x > 'a';");
            }
            var browser = new DropArgumentPredicates();
            CellHolder result = browser.Browse(select, new CellHolderBrowserEnv());

            Assert.Equal(new[] { "x", "y", "x" }, browser.Columns);
            Assert.Equal("SELECT t.x, y AS z FROM tab t WHERE t.x > 'a'", result.ToString());
        }

        /// <summary>
        /// Works on a copy of the statement, leaving the given one as it was, and drops the "arg" predicates in it.
        /// </summary>
        private class RewriteACopy : DropArgumentPredicates
        {
            private bool copied;

            protected override CellHolder ManageCell(CellHolderBrowserEnv env, OneCellHolderData data, CellHolder cell)
            {
                if (!copied)
                {
                    copied = true;
                    return cell.CreateCopy();
                }
                return base.ManageCell(env, data, cell);
            }
        }

        [Fact]
        public void ACellReplacedByTheCallbackGetsItsRewrittenSubCells()
        {
            CellHolder select;
            using (var parser = new Parser())
            {
                select = parser.GetFirstSelect("SELECT t.x FROM tab t WHERE t.arg = 5 AND t.x > 'a';");
            }
            string before = select.ToString();
            CellHolder result = new RewriteACopy().Browse(select, new CellHolderBrowserEnv());

            Assert.Equal("SELECT t.x FROM tab t WHERE t.x > 'a'", result.ToString());
            Assert.Equal(before, select.ToString());
        }

        [Fact]
        public void SyntaxErrorIsReported()
        {
            using (var parser = new Parser())
            {
                Assert.ThrowsAny<System.Exception>(() => parser.GetFirstSelect("SELECT FROM WHERE"));
            }
        }
    }
}
