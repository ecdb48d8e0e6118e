/*
 * Lists a WebMenu catalog for a dotted mask, with folder items becoming levels and query items
 * becoming queries. getTables splits the mask and resolves the parent level through the
 * definitions cache. Unless that parent is itself a query, it then runs two XPath queries built by
 * buildXPath over the connection's XML document. addTables filters the matching nodes by the last
 * mask component and builds each quoted path. It also attaches a comment from the menu-items
 * helper and stores the item id under the ID key, which ColumnsBrowser reads back to find the node
 * again.
 */
using ZalviRo.Data;
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.dordelix;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Strings;
using System;
using System.Linq;
using System.Xml;

namespace ZalviRo.DVWeb.WebMenu.Client.Catalog
{
    /// <summary>
    /// Browse list of tables using a WEBMENU connection.
    /// </summary>
    /// <typeparam name="TIOneTableDefinition"></typeparam>
    public class TablesBrowser<TIOneTableDefinition> : TablesBrowserBase<TIOneTableDefinition>, ITablesBrowser
        where TIOneTableDefinition : IOneTableDefinitionImplBase, new()
    {
        /// <summary>
        /// Key in Extra under which each listed item's menu id is stored; ColumnsBrowser reads the
        /// same "ID" key, so the two must stay equal.
        /// </summary>
        public const string IdKey = "ID";

        /// <summary>
        /// Values of the classname attribute that tell folder items from query items in the menu
        /// XML.
        /// </summary>
        public const string xmlCOneMenuFolderItemData = "xmlCOneMenuFolderItemData";
        public const string xmlCOneMenuQueryItemData = "xmlCOneMenuQueryItemData";

        private WMUConnectionProvider wmuConnectionProvider;
        private OptionsEnum options;
        private IMenuItemsHelper menuItemsHelper;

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
        public TablesBrowser(IWMUConnectionProvider cnxProvider, OptionsEnum options, IMenuItemsHelper menuItemsHelper)
        {
            wmuConnectionProvider = new WMUConnectionProvider(cnxProvider);
            this.options = options;
            this.menuItemsHelper = menuItemsHelper;
            // The connection is read at construction to share its definitions cache, so creating a
            // browser already needs a working connection.
            this.DefinitionsCache = cnx.DefinitionsCache;
        }

        /// <summary>
        /// Returns IColumnsList interface on an array of ColumnDefinition.
        /// </summary>
        /// <param name="mask"></param>
        /// <returns></returns>
        public override ITablesList GetTables(string mask)
        {
            return getTables(mask);
        }

        private void addTables(ref ITablesListImpl ret, string[] components, int level, XmlNodeList lst, string localMask, Enum type, Enum parentType)
        {
            // The type is compared as an integer with the generic Query value to decide whether to
            // append the "(Builder Query)" tag.
            var typei = Convert.ToInt32(type);

            foreach (XmlNode node in lst)
            {
                // Filtering uses the item's displayed text before quoting; for example, text Sales
                // matches the mask S*.
                string key = node.SelectSingleNode("text").InnerText;

                if (ZalviRo.dordelix.Strings.Helper.Like(key, localMask))
                {
                    // The name is quoted with a double quote (char 34) so that a name containing
                    // dots stays one path component.
                    key = ZalviRo.Data.Helper.AddDelimiter(key, (char)34);
                    string path;

                    // Below the top level, components 0 through level-1 are delimited and joined
                    // as the parent part, and the quoted key is appended. At the top level the
                    // path is the key alone.
                    if (level >= 1)
                    {
                        path = ZalviRo.Data.Helper.BuildPath(ZalviRo.Data.Helper.AddDelimitersOnPath(components), 0, level - 1);
                        path = ZalviRo.Data.Helper.BuildPath(path, key);
                    }
                    else
                    {
                        path = key;
                    }

                    string id = node.SelectSingleNode("id").InnerText;
                    string comment = String.Empty;
                    // Any failure while fetching the comment becomes the comment text through
                    // GetMessage, so one bad item does not stop the listing.
                    try
                    {
                        comment = menuItemsHelper.GetComment(id);
                    }
                    catch (Exception ex)
                    {
                        comment = ZalviRoExceptionBase.GetMessage(ex, 3);
                    }

                    // A space is added only when a comment exists. For example, "" becomes
                    // "(Builder Query)" and "Sales totals" becomes "Sales totals (Builder Query)".
                    if (typei == (int)ZalviRo.Data.Catalog.Generic.TableTypeEnum.Query)
                    {
                        if (comment != String.Empty)
                            comment += " ";
                        comment += "(Builder Query)";
                    }

                    IOneTableDefinition def = ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(type, path, comment);

                    // The menu id is kept so that columns lookup and buildXPath's parent-id
                    // predicate can find this exact node.
                    def.Extra[IdKey] = id;

                    ret.Add(def);
                }
            }
        }

        private ITablesList getTables(string mask)
        {
            string localMask;
            string[] components;
            int effectiveCount;

            ITablesListImpl retval = new ITablesListImpl();

            // ProcessMask fills localMask with the filter, components with the split parts, and
            // effectiveCount with the number of components treated as levels.
            mask = ZalviRo.Data.Catalog.Generic.Helper.ProcessMask(mask, out localMask, out components, out effectiveCount);

            Enum parentType = ZalviRo.Data.Catalog.Generic.TableTypeEnum.Zero;

            IOneTableDefinition parentDefinition = null;

            modeEnum mode = modeEnum.Default;

            // do/while(false) lets each case leave with break. When no parent is resolved,
            // parentDefinition stays null and parentType stays Zero.
            do
            {
                // For a top-level request, the first component is the filter, or "*" when it is
                // empty.
                if (effectiveCount == 0)
                {
                    mask = "*";
                    localMask = components[effectiveCount];
                    if (localMask == string.Empty)
                        localMask = "*";
                    break;
                }

                string comp = components[effectiveCount - 1];

                // A last component that holds a wildcard or is empty is a filter, not a level. For
                // example, with effectiveCount 2 and a second component "S*", localMask becomes
                // "S*" and the count drops to 1.
                if (comp.Contains('*') || comp.Contains('?') || comp == string.Empty)
                {
                    if (comp == string.Empty)
                        comp = "*";
                    localMask = comp;
                    effectiveCount--;
                    // The consumed slot is blanked, so buildXPath treats it as an empty, match-all
                    // component.
                    if (effectiveCount > 0)
                        components[effectiveCount] = string.Empty;
                }

                if (effectiveCount == 0)
                    break;

                // => we have multiple components
                // * => we will filter on the last component.
                // * => if the last component is empty (multiple '.' at the end of the mask), then we return "*".

                string str = string.Empty;
                if (effectiveCount > 0)
                    str = ZalviRo.Data.Helper.BuildPath(components, 0, effectiveCount - 1, '.');

                try
                {
                    // An unknown parent level ends the search. The XPath listing then runs with
                    // parentDefinition still null.
                    parentDefinition = DefinitionsCache.GetTableDefinition(str, this);
                }
                catch (ZalviRoDataException ex) when (ex.Type == ZalviRoDataExceptionEnum.CatalogGenericLevelNotFound)
                {
                    break;
                }

                parentType = parentDefinition.Type;

                // A query has no children, so nothing is listed beneath it and the result stays
                // empty.
                if (Convert.ToInt32(parentDefinition.Type) == (int)TableTypeEnum.Query)
                {
                    mode = modeEnum.NoSubLevel;
                }
            }
            while (false);

            if (mode != modeEnum.NoSubLevel)
            {
                var xdoc = cnx.XmlDoc;
                // XPath compares undelimited text, so quotes are stripped here, while addTables
                // still builds paths from the delimited components.
                var compsWithoutDelim = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(components);
                var xpath = this.buildXPath(parentDefinition, compsWithoutDelim, xmlCOneMenuFolderItemData);
                var folderItems = xdoc.SelectNodes(xpath);
                // Folders are added first as levels, then query items as queries, so the result
                // keeps that order.
                this.addTables(ref retval, components, effectiveCount, folderItems, localMask, ZalviRo.Data.Catalog.Generic.TableTypeEnum.Level, parentType);

                xpath = this.buildXPath(parentDefinition, compsWithoutDelim, xmlCOneMenuQueryItemData);
                var queryItems = xdoc.SelectNodes(xpath);
                this.addTables(ref retval, components, effectiveCount, queryItems, localMask, ZalviRo.Data.Catalog.Generic.TableTypeEnum.Query, parentType);
            }

            return retval;
        }

        /// <summary>
        /// Builds a xpath to access to all folders parsingn the xml document from GetXml(),
        /// or query items if className is xmlCOneMenuQueryItemData.
        /// </summary>
        /// <param name="componentsWithoutDelimiter">components of the "folder" path.</param>
        /// <param name="className">xml class name. At this moment, xmlCOneMenuFolderItemData or xmlCOneMenuQueryItemData.</param>
        /// <param name="parentDefinition">When not null, IOneTableDefinition instance of the parent level.</param>
        /// <returns>The xpath.</returns>
        private string buildXPath(IOneTableDefinition parentDefinition, string[] componentsWithoutDelimiter, string className)
        {
            //*[@classname='xmlCOneMenuFolderItemData']
            //*[@classname='xmlCOneMenuFolderItemData'][text='Query][id=...id...]
            //*[@classname='xmlCOneMenuFolderItemData'][text='Builder Queries'\]/*[@classname='xmlCOneMenuQueryItemData']

            string retval = "/document/root";

            bool hasWildcard = false;
            bool wildcardIsEmpty = false;

            bool lastWildcard = false, lastWildcardIsEmpty = false;

            // Each component adds one nesting step through the item array. Only the last step can
            // select className; earlier steps always select folders.
            for (int i = 0; i < componentsWithoutDelimiter.Length; i++)
            {
                string comp = componentsWithoutDelimiter[i].Trim();

                hasWildcard = false;

                if (comp.Contains('*') || comp.Contains('?') || comp == string.Empty)
                {
                    hasWildcard = true;
                    // A "*" is handled like an empty component. A pattern such as "S*" adds no
                    // text predicate, because its filtering happens in addTables.
                    if (comp == "*")
                        comp = string.Empty;
                    wildcardIsEmpty = comp == string.Empty;
                }
                bool itemSearchedIsTheLastComponent = i == componentsWithoutDelimiter.Length - 1;
                if (itemSearchedIsTheLastComponent)
                {
                    lastWildcard = hasWildcard;
                    lastWildcardIsEmpty = wildcardIsEmpty;
                }

                // The last step selects className only for an empty or "*" component. Otherwise it
                // selects a folder.
                retval += "/right[@classname='xmlArrayOfCOneMenuItemData']/data/*[@classname='" + (itemSearchedIsTheLastComponent ? (lastWildcardIsEmpty ? className : xmlCOneMenuFolderItemData) : xmlCOneMenuFolderItemData) + "']";

                if (comp != string.Empty && !hasWildcard)
                {
                    // An exact name becomes a text predicate. On the last component, the parent's
                    // id is also required, which pins the step to the resolved parent when several
                    // folders share a name.
                    retval += "[text=" + xpathLiteral(comp) + "]";
                    if (itemSearchedIsTheLastComponent && parentDefinition != null)
                        retval += "[id='" + parentDefinition.Extra[IdKey].ToString() + "']";
                }
            }

            if (!lastWildcard)
                retval += "/right[@classname='xmlArrayOfCOneMenuItemData']/data/*[@classname='" + className + "']";

            // only folders containing query items are returned
            if (className == xmlCOneMenuFolderItemData)
                retval += "[count(descendant::data/*[@classname='xmlCOneMenuQueryItemData'])>0]";

            return retval;
        }

        /// <summary>
        /// Returns s as an XPath 1.0 string literal, using concat() when s holds both quote kinds.
        /// </summary>
        private static string xpathLiteral(string s)
        {
            // Text without an apostrophe is wrapped in single quotes, and text without a double
            // quote is wrapped in double quotes; for example, O'Brien gives "O'Brien".
            if (!s.Contains('\''))
                return "'" + s + "'";
            if (!s.Contains('"'))
                return "\"" + s + "\"";
            // When both kinds are present, each apostrophe is split out: a'b"c gives
            // concat('a',"'",'b"c').
            return "concat('" + s.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Zero and Default share the value 0, and Default is the starting mode; NoSubLevel marks a
        /// parent that is a query.
        /// </summary>
        private enum modeEnum : int
        {
            Zero = 0,
            Default = 0,
            NoSubLevel = 1
        }
    }
}
