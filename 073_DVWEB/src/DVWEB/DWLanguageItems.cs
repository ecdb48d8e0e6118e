/*
 * Builds a DataSet with one table that lists each entry of Global.Languages with the absolute URL
 * of its flag image, resolved from the application root.
 */
namespace DVWEB
{
  using System.Web;
  using System.Data;

  public static class DWLanguageItems
  {
    public static System.Data.DataSet GetLanguageItems()
    {
      System.Data.DataTable dtLanguageItems = new System.Data.DataTable();
      dtLanguageItems.Columns.Add(new System.Data.DataColumn("Language", typeof(string)));
      dtLanguageItems.Columns.Add(new System.Data.DataColumn("Image", typeof(string)));

      foreach (string Language in Global.Languages)
      {
        System.Data.DataRow r = dtLanguageItems.NewRow();
        r[0] = Language;
        string imagepath = string.Format("~/Images/flags/{0}.png", Language);
        // ToAbsolute turns "~/Images/flags/en.png" into "/app/Images/flags/en.png" when the
        // application runs under /app.
        r[1] = System.Web.VirtualPathUtility.ToAbsolute(imagepath);
        dtLanguageItems.Rows.Add(r);
      }

      System.Data.DataSet ds = new System.Data.DataSet();
      ds.Tables.Add(dtLanguageItems);

      return ds;
    }
  }
}
