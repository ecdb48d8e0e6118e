using System.IO;
using Xunit;
using ZalviRo.DVWeb.WebMenu.Client.Data.Ddi.IDdi;

namespace Backend.Tests
{
    public class WebMenuDriverTests
    {
        /// <summary>
        /// The driver over a menu of the given .wmu text (its queries in sales.prj beside it), opened as
        /// the host opens a driver: through the connection-cache server, alias "driver:configuration".
        /// </summary>
        static D7DCCXLib.D7ConnectionFromCacheServerXClass connect(string wmu)
        {
            string dir = Path.Combine(Path.GetTempPath(), "wmudrv" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "sales.prj"),
                "<project database='sales.db'><query name='Customers' details='All customers'><sql>SELECT name FROM customers</sql></query></project>");
            string menu = Path.Combine(dir, "menu.wmu");
            File.WriteAllText(menu, wmu);
            string name = "wmu" + System.Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder());
            new Config { MenuFile = menu }.WriteConfig(name);

            var ddi = new D7DCCXLib.D7ConnectionFromCacheServerXClass();
            ddi.Connect(typeof(DdiX).FullName + ":" + name, "", "");
            return ddi;
        }

        [Fact]
        public void DriverListsMenuItemsAsTablesAndServesTheQueryXml()
        {
            var ddi = connect("folder Sales\n  query All customers = sales.prj | Customers\n");
            Assert.Equal(1, ddi.FirstTable("Sales."));
            Assert.Equal("\"Sales\".\"All customers\"", ddi.GetData(1));
            Assert.Equal("All customers (Builder Query)", ddi.GetData(2));

            Assert.True(ddi.FirstData("\"Sales\".\"All customers\""));
            Assert.Equal(1, ddi.GetFieldCount());
            Assert.Contains("SELECT name FROM customers", ddi.GetData(1));
            Assert.False(ddi.NextData());
        }

        [Fact]
        public void SubFolderIsALevelWithoutColumnsAndItsQueriesHaveTheirs()
        {
            var ddi = connect("folder Sales\n  folder Europe\n    query France = sales.prj | Customers\n  query All = sales.prj | Customers\n");
            Assert.Equal(2, ddi.FirstTable("\"Sales\""));
            Assert.Equal("\"Sales\".\"Europe\"", ddi.GetData(1));
            Assert.Equal(0, ddi.FirstColumn("\"Sales\".\"Europe\""));
            Assert.Equal(1, ddi.FirstTable("\"Sales\".\"Europe\""));
            Assert.Equal("\"Sales\".\"Europe\".\"France\"", ddi.GetData(1));
            Assert.Equal(1, ddi.FirstColumn("\"Sales\".\"Europe\".\"France\""));
            Assert.Equal(1, ddi.FirstColumn("\"Sales\".\"All\""));
        }

        [Fact]
        public void FolderWhoseNameHoldsAQuoteListsItsQueries()
        {
            var ddi = connect("folder Ann's reports\n  query All customers = sales.prj | Customers\n");
            Assert.Equal(1, ddi.FirstTable("\"Ann's reports\""));
            Assert.Equal("\"Ann's reports\".\"All customers\"", ddi.GetData(1));
        }
    }
}
