using System.IO;
using System.Linq;
using Xunit;
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.DVWeb.WebMenu.Client;
using ZalviRo.DVWeb.WebMenu.Client.Catalog;
using ZalviRo.RENRINO.Builder.Client;

namespace Backend.Tests
{
    public class WebMenuTests
    {
        [Fact]
        public void MenuFolderListsItsQueriesWithTheProjectsComments()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wmu" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "sales.prj"),
                "<project database='sales.db'><query name='Customers' details='Customers of a country'><sql>SELECT 1</sql></query></project>");
            string menu = Path.Combine(dir, "menu.wmu");
            File.WriteAllText(menu, "folder Sales\n  query All customers = sales.prj | Customers\n  folder Empty\nfolder Other\n");

            var provider = new IWMUConnectionProviderImpl(menu);
            using (var helper = new MenuItemsHelper(provider, new BuilderProjectProvider()))
            {
                var browser = new TablesBrowserFactory<IOneTableDefinitionImplBase>(provider, OptionsEnum.Zero, helper).GetTablesBrowser();

                // Folders without queries are left out of the listing.
                Assert.Equal(new[] { "\"Sales\"" }, browser.GetTables("*").Cast<IOneTableDefinition>().Select(t => t.Path));
                var items = browser.GetTables("Sales.").Cast<IOneTableDefinition>().ToList();
                Assert.Equal("\"Sales\".\"All customers\"", items.Single().Path);
                Assert.Equal("Customers of a country (Builder Query)", items.Single().Comment);
            }
        }
    }
}
