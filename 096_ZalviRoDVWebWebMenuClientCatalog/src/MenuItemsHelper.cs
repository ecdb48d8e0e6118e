/*
 * Resolves WebMenu query items by id. GetXmlNode finds the query item node in the connection's XML
 * document. GetComment reads that node's filename and queryorreportname, opens the Builder project
 * and returns the query's details text. Dispose releases both providers passed to the constructor.
 */
using ZalviRo.RENRINO.Builder.Client;
using ZalviRo.dordelix;
using ZalviRo.dordelix.InteropServices;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Strings;

using ZalviRo.Data;
using ZalviRo.Data.Catalog.Generic;

using System;

using System.Data.SqlClient;
using System.Xml;

namespace ZalviRo.DVWeb.WebMenu.Client.Catalog
{
    public class MenuItemsHelper : IMenuItemsHelper, IDisposable
    {
        private IWMUConnectionProvider cnxProvider;
        private IBuilderProjectProvider iBuilderProjectProvider;

        public MenuItemsHelper(IWMUConnectionProvider cnxProvider, IBuilderProjectProvider iBuilderProjectProvider)
        {
            this.cnxProvider = cnxProvider;
            this.iBuilderProjectProvider = iBuilderProjectProvider;
        }

        public XmlNode GetXmlNode(string id)
        {
            // The second predicate restricts the match to query items, so an id that belongs to a
            // folder item yields null.
            var xpath = "//right[@classname='xmlArrayOfCOneMenuItemData']/data/*[id='" + id + "']" +
                "[@classname='xmlCOneMenuQueryItemData']";
            return cnxProvider.GetWMUConnection().XmlDoc.SelectSingleNode(xpath);
        }

        /// <summary>
        /// Get the description/document for a Builder element based on its xml in queries.xml for a Builder project added to WebMenu.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetComment(string id)
        {
            var retval = String.Empty;
            var node = GetXmlNode(id);

            // An id with no matching query item returns the empty string instead of throwing.
            if (node != null)
            {
                // A query node lacking either child element makes InnerText throw here;
                // TablesBrowser turns such exceptions into the comment text.
                var filename = node.SelectSingleNode("filename").InnerText;
                var queryorreportname = node.SelectSingleNode("queryorreportname").InnerText;

                using (var acom = new AutoReleaseComObjects())
                {
                    var proj = iBuilderProjectProvider.GetProject(filename);
                    
                    object query = proj.GetQuery(queryorreportname);
                    // The query object is put in the auto-release list, so it is released when the
                    // using block ends, after GetQueryDetails has used it.
                    acom.Insert(0, query);
                    retval = proj.GetQueryDetails(query);
                }
            }

            return retval;
        }

        public void Dispose()
        {
            // Both fields are passed by ref to TryDispose.
            ZalviRo.dordelix.Misc.Helper.TryDispose(ref cnxProvider);
            ZalviRo.dordelix.Misc.Helper.TryDispose(ref iBuilderProjectProvider);
        }
    }
}
