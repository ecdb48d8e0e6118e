using ZalviRo.dordelix;
using ZalviRo.dordelix.InteropServices;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Strings;

using ZalviRo.Data;
using ZalviRo.Data.Catalog.Generic;


using System.Data.SqlClient;
using System.Data;
using System.Xml;

namespace ZalviRo.DVWeb.WebMenu.Client.Catalog
{
    /// <summary>
    /// Browse list of columns using a WEBMENU connection.
    /// </summary>
    /// <typeparam name="TIOneColumnDefinition"></typeparam>
    public class ColumnsBrowser<TIOneColumnDefinition> : IColumnsBrowser
        where TIOneColumnDefinition : IOneColumnDefinitionImplBase, new()
    {
        /// <summary>
        /// Every query exposes exactly one column under this name. It is delimited before it
        /// becomes the column name.
        /// </summary>
        public const string XmlColumnName = "xml";
        /// <summary>
        /// Declared size of that single VarChar column.
        /// </summary>
        public const int XmlColumnSize = 4000;
        private WMUConnectionProvider wmuConnectionProvider;
        private OptionsEnum options;
        private IMenuItemsHelper menuItemsHelper;

        /// <summary>
        /// Resolved through the provider on every access, so each use gets whatever connection the
        /// provider currently returns.
        /// </summary>
        private IWMUConnection cnx
        {
            get
            {
                return wmuConnectionProvider.GetCnx();
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cnxProvider">IWMUConnectionProvider implementation instance.</param>
        public ColumnsBrowser(IWMUConnectionProvider cnxProvider, OptionsEnum options,
            IMenuItemsHelper menuItemsHelper)
        {
            wmuConnectionProvider = new WMUConnectionProvider(cnxProvider);
            this.options = options;
            this.menuItemsHelper = menuItemsHelper;
        }

        /// <summary>
        /// Returns an instance of IColumnsList with all the columns with the specified table.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public IColumnsList GetColumns(IOneTableDefinition table)
        {
            return this.getColumns(table);
        }

        /// <summary>
        /// Returns an instance of IColumnsList with all the columns with the specified table.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private IColumnsList getColumns(IOneTableDefinition table)
        {
            string[] pathComponents = ZalviRo.Data.Helper.SplitPath(table.Path, '.', '"');

            XmlNode xmlNode = getXmlNode(table);

            IColumnsListImpl lst = new IColumnsListImpl();

            // A folder item is a level (TablesBrowser lists it so): it names no project or query
            // and has no columns. Query items hold both child elements, and the item itself must
            // be found, or these lookups throw.
            if (System.Convert.ToInt32(table.Type) == (int)ZalviRo.Data.Catalog.Generic.TableTypeEnum.Level)
                return lst;
            var filename = xmlNode.SelectSingleNode("filename").InnerText;
            var queryorreportname = xmlNode.SelectSingleNode("queryorreportname").InnerText;

            IOneColumnDefinition col;

            // One column per query whatever the query holds. For table path "F"."Q" the
            // description reads xml for query ["F"."Q"].
            col = ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(
                table,
                ColumnTypeEnum.Field,
                SqlDbType.VarChar,
                XmlColumnSize,
                0,
                ZalviRo.Data.Helper.AddDelimiter(XmlColumnName),
                "xml for query [" + table.Path + "]");

            lst.Add(col);

            return lst;
        }

        /// <summary>
        /// Finds the menu item whose id child equals the "ID" stored in table.Extra. Any item class
        /// matches, and the result is null when nothing matches.
        /// </summary>
        public XmlNode getXmlNode(IOneTableDefinition table)
        {
            var id = table.Extra["ID"].ToString();
            XmlDocument xdoc = cnx.XmlDoc;
            string xpath = "//right[@classname='xmlArrayOfCOneMenuItemData']/data/*[id='" + id + "']";
            return xdoc.SelectSingleNode(xpath);
        }
    }
}
