namespace ZalviRo.Data.Ddi.IDdi
{
    using System.Data;

    /// <summary>
    /// Reads what a driver's cursor holds (after FirstData, or FirstTable/FirstColumn) into a
    /// DataTable: one text column per field, named as Describe names it, one row per record.
    /// </summary>
    public static class Helper
    {
        /// <param name="hasData">what the call that opened the cursor answered: false gives the columns only</param>
        public static DataTable BuildDataTable(DDIXLib.IDdi ddi, bool hasData = true)
        {
            var dt = new DataTable("data");
            short count = ddi.GetFieldCount();
            for (short i = 1; i <= count; i++)
            {
                int type, len, isNull;
                short dec;
                var name = ddi.Describe(i, out type, out len, out dec, out isNull);
                if (string.IsNullOrEmpty(name) || dt.Columns.Contains(name))
                    name = "Column" + i;
                dt.Columns.Add(name, typeof(string));
            }
            while (hasData)
            {
                var row = new object[count];
                for (short i = 1; i <= count; i++)
                    row[i - 1] = ddi.GetData(i);
                dt.Rows.Add(row);
                hasData = ddi.NextData();
            }
            return dt;
        }
    }
}
