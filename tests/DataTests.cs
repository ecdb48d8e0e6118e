using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Xunit;
using ZalviRo.Data;
using ZalviRo.Data.DataColumnExtendedProperties;
using ZalviRo.Data.Sql;

namespace Backend.Tests
{
    public class DataTests
    {
        public class Line
        {
            public string Product { get; set; }
            public int Quantity { get; set; }
        }

        public class Order
        {
            public string Customer { get; set; }
            public List<Line> Lines { get; set; }
        }

        [Fact]
        public void ObjectGraphBecomesRelatedTables()
        {
            var order = new Order
            {
                Customer = "Ada",
                Lines = new List<Line> { new Line { Product = "pen", Quantity = 2 }, new Line { Product = "ink", Quantity = 5 } }
            };
            DataSet ds = new ObjectToDataSet(typeof(Order)).GenerateDataSet(order);

            var orders = ds.Tables.Cast<DataTable>().Single(t => t.Columns.Contains("Customer"));
            var lines = ds.Tables.Cast<DataTable>().Single(t => t.Columns.Contains("Quantity"));
            Assert.Equal("Ada", orders.Rows[0]["Customer"]);
            Assert.Equal(new[] { "pen", "ink" }, lines.Rows.Cast<DataRow>().Select(r => (string)r["Product"]));
            DataRelation relation = ds.Relations.Cast<DataRelation>().Single(r => r.ChildTable == lines);
            Assert.All(lines.Rows.Cast<DataRow>(), r => Assert.Same(orders.Rows[0], r.GetParentRow(relation)));
        }

        [Fact]
        public void TablesOfAQuotedPathAreThoseOfThePlainPath()
        {
            var toDataSet = new ObjectToDataSet(typeof(Order));
            toDataSet.GenerateDataSet(null);
            var infos = toDataSet.GetGeneratedInfos();

            Assert.Equal(new[] { "Order.Lines" }, infos.GetTables("\"Order\"").Select(t => t.Name));
            Assert.Equal(new[] { "Product", "Quantity" }, new ZalviRo.Data.Objects.ViewObjectToDatasetGeneratedInfosAsTables(infos).GetColumns("\"Order\".\"Lines\"").Skip(2).Select(c => c.ColumnName));
        }

        public class Part
        {
            public string Name { get; set; }
        }

        public class Holder
        {
            public string Label { get; set; }
            public Part Part { get; set; }
        }

        public class Pair
        {
            public Holder First { get; set; }
            public Holder Second { get; set; }
        }

        [Fact]
        public void SharedChildIsCopiedUnderItsSecondOwner()
        {
            var bolt = new Part { Name = "bolt" };
            var pair = new Pair { First = new Holder { Label = "a", Part = bolt }, Second = new Holder { Label = "b", Part = bolt } };
            DataSet ds = new ObjectToDataSet(typeof(Pair)).GenerateDataSet(pair);

            DataTable second = ds.Tables.Cast<DataTable>().Single(t => t.TableName.EndsWith("Second"));
            DataTable secondPart = ds.Tables.Cast<DataTable>().Single(t => t.TableName.EndsWith("Second.Part"));
            Assert.Equal(new[] { "bolt" }, secondPart.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
            DataRelation relation = ds.Relations.Cast<DataRelation>().Single(r => r.ChildTable == secondPart);
            Assert.Same(second.Rows[0], secondPart.Rows[0].GetParentRow(relation));
        }

        public interface IShape
        {
            string Name { get; }
        }

        public class Circle : IShape
        {
            public string Name { get; set; }
        }

        public class Drawing
        {
            public IList<Part> Parts { get; set; }
            public Collection<IShape> Shapes { get; set; }
        }

        [Fact]
        public void CollectionsOtherThanListsBecomeTablesOfTheirElements()
        {
            var drawing = new Drawing { Parts = new List<Part> { new Part { Name = "bolt" }, null }, Shapes = new Collection<IShape> { new Circle { Name = "ring" } } };
            DataSet ds = new ObjectToDataSet(typeof(Drawing)).GenerateDataSet(drawing);

            Assert.Contains("bolt", ds.Tables.Cast<DataTable>().Single(t => t.TableName.EndsWith("Parts")).Rows.Cast<DataRow>().Select(r => r["Name"]));
            Assert.Equal(new object[] { "ring" }, ds.Tables.Cast<DataTable>().Single(t => t.TableName.EndsWith("Shapes")).Rows.Cast<DataRow>().Select(r => r["Name"]));
        }

        public class Catalog
        {
            public IEnumerable<Part> Parts { get; set; }
        }

        [Fact]
        public void QueryCollectionBecomesTableOfItsElements()
        {
            var catalog = new Catalog { Parts = new[] { "bolt", "nut" }.Select(n => new Part { Name = n }) };
            DataSet ds = new ObjectToDataSet(typeof(Catalog)).GenerateDataSet(catalog);

            Assert.Equal(new object[] { "bolt", "nut" }, ds.Tables.Cast<DataTable>().Single(t => t.TableName.EndsWith("Parts")).Rows.Cast<DataRow>().Select(r => r["Name"]));
        }

        [Fact]
        public void TabularTextWithWindowsLineEndingsGivesOneRowALine()
        {
            DataTable table = new TabularDataStringToDataSet().GenerateDataSet("a\tb\r\nc\td").Tables[0];
            Assert.Equal(new[] { "a|b", "c|d" }, table.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void DataTableIsExportedIntoSQLiteAndReadBack()
        {
            var dt = new DataTable("src");
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Amount", typeof(int));
            dt.Rows.Add("a", 1);
            dt.Rows.Add("b", 22);

            using (var cnx = new SQLiteConnection("Data Source=:memory:"))
            {
                cnx.Open();
                new ExportToSql(cnx).Export(new IExportToSqlHelperImplWithDataTable(dt), "exported", ExportToSqlOptions.DropExistingTable);

                using (var cmd = new SQLiteCommand("select Name, Amount from exported order by Name", cnx))
                using (var reader = cmd.ExecuteReader())
                {
                    var back = new DataTable();
                    back.Load(reader);
                    Assert.Equal(new object[] { "a", 1L, "b", 22L }, back.Rows.Cast<DataRow>().SelectMany(r => new[] { r[0], System.Convert.ToInt64(r[1]) }));
                }
            }
        }

        [Fact]
        public void EmptyDateIsExportedAsNull()
        {
            var dt = new DataTable("src");
            IUpdateDataColumnDefaultImpl.SetExtraInfo(dt.Columns.Add("Day", typeof(string)), new IDataColumnExtraInfoDefaultImpl { TreatStringAs = TreatStringAsEnum.Date });
            dt.Rows.Add("2021-03-04");
            dt.Rows.Add(System.DBNull.Value);

            using (var cnx = new SQLiteConnection("Data Source=:memory:"))
            {
                cnx.Open();
                new ExportToSql(cnx).Export(new IExportToSqlHelperImplWithDataTable(dt), "exported", ExportToSqlOptions.DropExistingTable);

                using (var cmd = new SQLiteCommand("select count(*), count(Day) from exported", cnx))
                using (var reader = cmd.ExecuteReader())
                {
                    reader.Read();
                    Assert.Equal(new[] { 2L, 1L }, new[] { reader.GetInt64(0), reader.GetInt64(1) });
                }
            }
        }

        [Fact]
        public void UpdateIsNotReadOnly()
        {
            ICheckStmtIsReadOnly check = new CheckStmtIsReadOnly();
            Assert.False(check.IsProbablyReadOnly("UPDATE orders SET qty = 0 WHERE id = 1"));
            Assert.True(check.IsProbablyReadOnly("SELECT qty FROM orders WHERE id = 1"));
        }

        [Fact]
        public void BatchWithAWriteIsNotReadOnly()
        {
            ICheckStmtIsReadOnly check = new CheckStmtIsReadOnly();
            Assert.False(check.IsProbablyReadOnly("SELECT qty FROM orders WHERE id = 1; DELETE FROM orders WHERE id = 1"));
            Assert.False(check.IsProbablyReadOnly("SELECT '--' AS dash FROM orders\nUPDATE orders SET note = 'x'"));
            Assert.True(check.IsProbablyReadOnly("SELECT 'a;b' AS c, qty FROM orders -- DELETE\nWHERE id = 1"));
        }
    }
}
