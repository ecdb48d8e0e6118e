/*
 * Runs a diagnostic page that writes each stage of the OData pipeline to the response. The stages
 * are: an encoded sample error message, the menu descriptions visible to a fixed guest identity,
 * and an exported query definition turned into an entity type, a serialized schema and JSON rows.
 * The page ends with a handler lookup for a fixed URL. The schema and JSON are also written to
 * files under a temp folder. An exception anywhere in the export stage is caught and shown as an
 * encoded message, and the page still writes its closing text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using ZalviRo.MS.OData.Data.Serialization;
using ZalviRo.Secure.ProdData;
using BelmeZa.OData;
using BelmeZa.Paths;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace BelmeZa
{
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var ctx = HttpContext.Current;

            var response = ctx.Response;

            // The same fixed guest identity is passed to the menu list and to the handler lookup
            // below, so results do not depend on who requests the page.
            var uag = new UserAndGroups { User = "guest", Groups = new[] { "Users" } };

            var s = OData.Helpers.GenerateODataErrorMessage("test error message");

            response.Write(Utils.MyHTMLEncode(s) + "<br/>");

            response.Write("<hr/>");

            var m = new ZalviRo.Secure.ProdData.Menus.Menus(uag);

            foreach (var item in m.AsEnumerable())
            {
                response.Write(item.MenuDescription + "<br/>");
                if (item.MenuDescription == "RENRINO Demonstration")
                {
                    item.AsEnumerable().Select(data => data).ToList();
                }
            }

            response.Write("<hr/>");

            try
            {
                using (var vem = new ZalviRo.RENRINO.Vem.Client.VemExportHlp("c:\\temp\\publication"))
                {
                    var export = vem.ExportToXMLData("guest", @"C:\Users\Public\Documents\Fabrikam Samples\Web Portal\Fabrikam Web Demonstration.wfv", PROJECTLib.d7projectItemType.d7prjItemQuery, "Customer");

                    response.Write(export + "<br/>");

                    var defInfo = ZalviRo.MS.OData.Metadata.EntityTypeInfo.FromXMLData("Customer", export);
                    var model = ZalviRo.MS.OData.Metadata.Model.FromEntityTypeInfo("RENRINO_Demonstration.2317.Project1.1", defInfo);

                    var ms = new System.IO.MemoryStream();
                    model.SerializeSchema(ms);
                    // Serialization leaves the position at the end, so without rewinding ReadToEnd
                    // would return an empty string.
                    ms.Position = 0;
                    var st = new System.IO.StreamReader(ms).ReadToEnd();

                    response.Write("<hr/>");

                    var ret = Utils.MyHTMLEncode(st);
                    response.Write(ret);

                    ms.Position = 0;

                    var arr = new byte[10];
                    // Reading up to three bytes advances the stream, so the file copy below starts
                    // after them rather than at the first byte of the schema.
                    var rd = ms.Read(arr, 0, 3);

                    // FileMode.Truncate requires the file to exist; if it does not, the
                    // constructor throws and the catch block reports the message.
                    using (var fs = new System.IO.FileStream(@"c:\temp\__test.xml", System.IO.FileMode.Truncate))
                    {
                        ms.CopyTo(fs);
                    }

                    response.Write("<hr/>");


                    var cv = new RowsProviderConverter(
                        "http://127.0.0.1:49337/odata/RENRINO_Demonstration/2317/Project1/1/$metadata#Salesmans", defInfo.Fields);

                    cv.ToDataTable(new OData.Data.XmlDataRowsProvider(export, defInfo.Fields));

                    // Each conversion builds a fresh row provider over the same exported XML and
                    // field list.
                    ret = cv.ToJsonString(new OData.Data.XmlDataRowsProvider(export, defInfo.Fields));

                    ret = Utils.MyHTMLEncode(ret);
                    response.Write(ret);

                    using (var sw = new System.IO.StreamWriter(@"c:\temp\__test.json"))
                    {
                        cv.SerializeAsJson(new OData.Data.XmlDataRowsProvider(export, defInfo.Fields), sw);
                    }

                    response.Write("<hr/>");

                    Paths.PathHlp.FindHandler(ctx, new Uri("http://127.0.0.1:49337/odata/RENRINO Demonstration/2317/Fabrikam Web Demonstration.wfv/1/Customer"), uag);
                }
            }
            catch (Exception ex)
            {
                response.Write("<hr/>");
                response.Write($"<b>Exception: </b>{Utils.MyHTMLEncode(ex.Message)}<br/>");
            }

            response.Write("<hr/>");

            response.Write("HELLO");
        }
    }
}
