/*
 * Builds a one-table DataSet with one row per configured language, pairing the language code with
 * the path of its flag image.
 */
using System.Data;

namespace DVWEB
{
    public static class DWLanguageItems
    {
        public static DataSet GetLanguageItems()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("Language", typeof(string)));
            dt.Columns.Add(new DataColumn("Image", typeof(string)));

            foreach(string lang in Global.Languages)
            {
                DataRow r = dt.NewRow();

                r[0] = lang;
                // For example, "fr" gives "/DVWeb/Images/flags/fr.png".
                r[1] = string.Format("/DVWeb/Images/flags/{0}.png", lang);
                dt.Rows.Add(r);
            }

            DataSet dst = new DataSet();
            dst.Tables.Add(dt);

            return dst;
        }
    }
}
