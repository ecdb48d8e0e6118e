/*
 * Reads the part cubes of a multi-cube from the RSDCUBEMULTI table over the R3 connection and
 * returns them as a table. GetCubes selects PARTCUBE and POSIT for active and D-version rows,
 * drops duplicate rows and orders the rest by POSIT. GetCubesLikeBWVariable_GetMembers builds on
 * GetCubes and reshapes each part cube into a member row under [0INFOPROV].[All], with a caption
 * looked up in the connection's cube descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DataTable = System.Data.DataTable;
using DataRow = System.Data.DataRow;
using DataColumn = System.Data.DataColumn;

using InfoObjectRecord = System.Collections.Generic.Dictionary<string, string>;
using InfoObjectDescriptionHelper = System.Tuple<string, System.Collections.Generic.Dictionary<string, string>>;

using System.Data.SqlClient;

namespace ZalviRo.Sap.Client.Data.Cubes
{
  public class MultiCubePartsReader
  {
    const string PARTCUBEString = "PARTCUBE";
    const string POSITString = "POSIT";

    R3connectionProvider r3ConnectionProvider;
    R3connection cnx
    {
        // Each access asks the provider again, so the connection is never cached in this class.
        get { return r3ConnectionProvider.GetCnx(); }
    }

    public MultiCubePartsReader(IR3connectionProvider cnxProvider)
    {
        r3ConnectionProvider = new R3connectionProvider(cnxProvider);
    }

    public DataTable GetCubes(string cubePath)
    {
        // Only the first path segment names the cube, so "MC1/X" is read as "MC1".
        if (cubePath.Contains('/'))
        {
            cubePath = cubePath.Split('/')[0];
        }

        // read all entries
        
        DataTable data = ZalviRo.Sap.Client.Data.Tables.Helpers.ReadTable(
                                                                cnx,
                                                                "RSDCUBEMULTI",
                                                                new string[] { PARTCUBEString, POSITString },
                                                                new string[] { "INFOCUBE" + " = '" + cubePath.Replace("'", "''") + "'",
                                                                               " AND OBJVERS IN ('A', 'D')" });

        // eliminate duplicates
        DataTable data2 = data.Clone();
        // DataRowComparer compares every column value, and only PARTCUBE and POSIT are selected,
        // so an A row and a D row with the same values collapse into one.
        foreach (DataRow row in data.Rows.Cast<DataRow>().Select(data_ => data_).Distinct(System.Data.DataRowComparer.Default))
        {
            data2.ImportRow(row);
        }

        // A null filter keeps every row; the sort string orders them by POSIT.
        DataRow[] filter2 = data2.Select(null, POSITString);
        DataTable data3 = data2.Clone();
        foreach (DataRow row in filter2)
        {
            data3.ImportRow(row);
            // Each row is copied into data3 in sorted order and then taken out of data2.
            data2.Rows.Remove(row);
        }

        return data3;
    }

    public DataTable GetCubesLikeBWVariable_GetMembers(string cubePath)
    {
        DataTable partcubes = GetCubes(cubePath);

        DataTable result = new DataTable(partcubes.TableName);
        result.Columns.Add("MemberName", typeof(string));
        result.Columns.Add("UniqueName", typeof(string));
        result.Columns.Add("ParentUniqueName", typeof(string));
        result.Columns.Add("MemberCaption", typeof(string));

        foreach (DataRow row in partcubes.Rows)
        {
            // The caption is looked up under "$" plus the part cube name, and both the
            // connection's description sets are passed in.
            string description = ZalviRo.Sap.Client.Data.InfoAreas.CubeDescriptions.GetDescription("$" + row[0].ToString(), cnx.CubeBrowser.CubeDescriptions, cnx.CubeBrowser.CubeDescriptionsEnglish);
            // row[0] is taken as the part cube name, so part cube C1 becomes unique name
            // [0INFOPROV].[C1] with parent [0INFOPROV].[All].
            result.Rows.Add(new object[] {row[0],
                                         "[0INFOPROV].[" + row[0].ToString() + "]",
                                         "[0INFOPROV].[All]",
                                         description});
        }

        return result;
    }
    public const string _0INFOPROVString = "[0INFOPROV]";
  }
}
