using System.IO;
using Xunit;
using ZalviRo.DVWeb.WebMenu.Client.Data.Ddi.IDdi;

namespace Backend.Tests
{
    public class WebMenuDriverTests
    {
        [Fact]
        public void DriverListsMenuItemsAsTablesAndServesTheQueryXml()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wmudrv" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "sales.prj"),
                "<project database='sales.db'><query name='Customers' details='All customers'><sql>SELECT name FROM customers</sql></query></project>");
            string menu = Path.Combine(dir, "menu.wmu");
            File.WriteAllText(menu, "folder Sales\n  query All customers = sales.prj | Customers\n");
            string name = "wmu" + System.Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder());
            new Config { MenuFile = menu }.WriteConfig(name);

            // As the host opens a driver: through the connection-cache server, alias "driver:configuration".
            var ddi = new D7DCCXLib.D7ConnectionFromCacheServerXClass();
            ddi.Connect(typeof(DdiX).FullName + ":" + name, "", "");
            Assert.Equal(1, ddi.FirstTable("Sales."));
            Assert.Equal("\"Sales\".\"All customers\"", ddi.GetData(1));
            Assert.Equal("All customers (Builder Query)", ddi.GetData(2));

            Assert.True(ddi.FirstData("\"Sales\".\"All customers\""));
            Assert.Equal(1, ddi.GetFieldCount());
            Assert.Contains("SELECT name FROM customers", ddi.GetData(1));
            Assert.False(ddi.NextData());
        }
    }
}
