using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using Xunit;
using ZalviRo.D7Sql.Arguments;
using ZalviRo.D7Sql.Arguments.Execute;
using OneTableData = ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias.OneTableData;
using ZalviRo.D7Sql.Arguments.Execute.Columns;
using ZalviRo.D7Sql.Arguments.Parameters;
using ZalviRo.D7Sql.Arguments.Paths;
using ZalviRo.D7Sql.Arguments.Values;
using ZalviRo.D7Sql.Wrapper;
using ZalviRo.Data.Reader.Reusable;
using ZalviRo.SqlCells.Wrapper;
using ExportExecutor = ZalviRo.D7Sql.Arguments.Execute.Export.Executor;
using WsParameters = ZalviRo.Web.Services.Client.Data.D7Sql.Parameters;

namespace Backend.Tests
{
    public class SqlArgumentsTests
    {
        private static CellHolder parse(string sql)
        {
            using (var parser = new Parser())
            {
                return parser.GetFirstSelect(sql);
            }
        }

        [Fact]
        public void ParametersInWhereAreFoundWithTheirValues()
        {
            var extractor = new ParametersExtractor(new IArgumentsHelperImpl());
            CellHolder cleaned = extractor.Browse(parse("SELECT t.x FROM db.tab t, db.tab.parameters p WHERE p.a = 5 AND p.b BETWEEN 9 AND 2"));

            Assert.Equal("SELECT t.x FROM db.tab t, db.tab.parameters p", cleaned.ToString());
            OneTableData tab = extractor.MapLevel2FieldsAndCriterias["1,1"].Data.MapTablePathToOneTableData["db.tab"];
            Assert.Equal(new[] { "x" }, tab.SelectedFields);
            Assert.Equal(new[] { "a", "b" }, tab.LeftFieldEqualPredicat);
            Assert.Equal("5", tab.RightFieldEqualPredicat[0].Data);
            var range = ((IList<OneValueRange>)tab.RightFieldEqualPredicat[1].Data).Single();
            Assert.Equal(new object[] { 2, 9 }, new[] { range.Low, range.High });
        }

        [Fact]
        public void LoneBetweenArgumentIsStoredAsARange()
        {
            var extractor = new ParametersExtractor(new IArgumentsHelperImpl());
            extractor.Browse(parse("SELECT t.x FROM db.tab t, db.tab.parameters p WHERE p.b BETWEEN 1 AND 3"));

            IValue value = extractor.MapLevel2FieldsAndCriterias["1,1"].Data.MapTablePathToOneTableData["db.tab"].RightFieldEqualPredicat.Single();
            Assert.Equal(ArgumentTypeEnum.RangesList, value.ArgumentType);
        }

        [Fact]
        public void BetweenOrEqualOnOneArgumentGivesBothRanges()
        {
            var extractor = new ParametersExtractor(new IArgumentsHelperImpl());
            extractor.Browse(parse("SELECT t.x FROM db.tab t, db.tab.parameters p WHERE p.b BETWEEN 1 AND 3 OR p.b = 7"));

            IValue value = extractor.MapLevel2FieldsAndCriterias["1,1"].Data.MapTablePathToOneTableData["db.tab"].RightFieldEqualPredicat.Single();
            Assert.Equal(ArgumentTypeEnum.RangesList, value.ArgumentType);
            Assert.Equal(new object[] { 1, 3, "7", "7" }, ((IList<OneValueRange>)value.Data).SelectMany(r => new[] { r.Low, r.High }).ToArray());
        }

        [Fact]
        public void AliasOfAConstantIsNotGivenToTheNextColumn()
        {
            var extractor = new ParametersExtractor(new IArgumentsHelperImpl());
            extractor.Browse(parse("SELECT 1 AS k, t.x, t.y AS z FROM db.tab t, db.tab.parameters p WHERE p.a = 5"));

            var level = extractor.MapLevel2FieldsAndCriterias["1,1"];
            Assert.Equal(new[] { "x", "y" }, level.SelectedFields);
            Assert.Equal(new[] { "x", "z" }, level.SelectedFieldsAliases);
        }

        [Fact]
        public void TablePathsAreRewrittenAndParametersTablesDropped()
        {
            var maps = new MapLevelTree2PathMaps();
            maps.GetPathMap("1,1").MapRealName2DatabaseName["db.tab"] = "T1";

            CellHolder rewritten = new PathReplacer(new IArgumentsHelperImpl(), maps, "stage")
                .Browse(parse("SELECT db.tab.x FROM db.tab, db.tab.parameters p"));

            Assert.Equal("SELECT \"stage\".\"T1\".x FROM \"stage\".\"T1\"", rewritten.ToString());
        }

        private class TablesInMemory : IExtractData
        {
            public Dictionary<string, DataTable> Tables = new Dictionary<string, DataTable>();

            public IReusableDataReader Execute(OneTableData oneTableData)
            {
                DataTable dt = Tables[oneTableData.TablePath].Copy();
                dt.TableName = oneTableData.TablePath;
                return new ZalviRo.Data.Reader.Reusable.DataTableDataReader(dt);
            }
        }

        private class Staging : ZalviRo.D7Sql.Arguments.Execute.Export.IExecutorHelper
        {
            public DbConnection Connection;
            public DbConnection GetConnection() { return Connection; }
            public string GetPathPrefixForExportedTable() { return null; }
        }

        private static DataTable table(string column, params long[] values)
        {
            var dt = new DataTable();
            dt.Columns.Add(column, typeof(long));
            foreach (long v in values)
            {
                dt.Rows.Add(v);
            }
            return dt;
        }

        [Fact]
        public void TwoLevelStatementIsExportedToStagingTablesAndReadBack()
        {
            using (var cnx = new SQLiteConnection("Data Source=:memory:"))
            {
                cnx.Open();
                var extractor = new ParametersExtractor(new IArgumentsHelperImpl());
                CellHolder cleaned = extractor.Browse(parse("SELECT t.x FROM db.tab t UNION SELECT u.y FROM db.other u"));
                var data = new TablesInMemory();
                data.Tables["db.tab"] = table("x_in_source", 1, 2);
                data.Tables["db.other"] = table("y_in_source", 2, 3);

                var executor = new ExportExecutor(new Staging { Connection = cnx });
                ZalviRo.D7Sql.Arguments.Execute.IMapLevelInSqlToTablesFieldsAndCriterias executed = executor.Go(new IExecuteImpl(), null, data, extractor.MapLevel2FieldsAndCriterias);
                Assert.Equal(new[] { "1,1", "1,2" }, executor.MapLevelTree2PathMaps.Keys.OrderBy(k => k));

                CellHolder finalSql = new PathReplacer(new IArgumentsHelperImpl(), executor.MapLevelTree2PathMaps, null)
                    .Browse(new Replacer(executed).Browse(cleaned));
                var read = new List<long>();
                using (var cmd = new SQLiteCommand(finalSql.ToString(), cnx))
                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        read.Add(rdr.GetInt64(0));
                    }
                }
                Assert.Equal(new long[] { 1, 2, 3 }, read.OrderBy(v => v));
            }
        }

        [Fact]
        public void SameArgumentInANestedAndIsRefused()
        {
            var extractor = new ParametersExtractor(new IArgumentsHelperImpl());
            var e = Assert.ThrowsAny<System.Exception>(() => extractor.Browse(parse("SELECT t.x FROM db.tab t, db.tab.parameters p WHERE p.a = 1 AND p.b = 2 AND p.a = 3")));
            Assert.Contains("Applying AND to same argument", e.Message);
        }

        [Fact]
        public void WebServicePredicatesOnAColumnNoTableOwnsStayInTheQuery()
        {
            var extractor = new WsParameters.ParametersExtractor();
            CellHolder cleaned = extractor.Browse(parse("SELECT * FROM GetCustomers WHERE country = 'FR' AND region IN ('N', 'S')"));

            Assert.Equal("SELECT * FROM GetCustomers WHERE country = 'FR' AND region IN ('N', 'S')", cleaned.ToString());
        }

        [Fact]
        public void WebServiceOrOfAColumnAndAnArgumentIsRefused()
        {
            var extractor = new WsParameters.ParametersExtractor();
            var e = Assert.ThrowsAny<System.Exception>(() => extractor.Browse(parse("SELECT c.Name FROM GetCustomers c, GetCustomers.parameters p WHERE c.Country = 'FR' OR p.country = 'DE'")));
            Assert.Contains("can't mix argument and non argument criterias in OR", e.Message);
        }
    }
}
