// Example host of the data drivers: does what the report engine does with a driver and no
// more. It creates the driver class by name (full type name or ProgId), connects it with a
// configuration, lists the tables and the columns of each (and the tables under a level that has
// none), runs a query and prints the rows; or first writes rows into a destination table, as the
// engine exports a query's rows to a driver (IFcf).
// What the driver refuses is printed ("refused: ..."); a refused connection or query ends it (exit 1).
//   mono DdiHost.exe <driver class> <configuration> [user] [password] ["SQL"]
//   mono DdiHost.exe <driver class> <configuration> <user> <password> -write <table> <name:type,...> ["v1,v2,..." ...]
// (type: a DdiColumnType without its "ddi", e.g. Varchar, Int32, Float64, Date)
using System;
using System.Linq;

namespace DdiHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: DdiHost <driver class or ProgId> <configuration> [user] [password] [\"SQL\" | -write <table> <name:type,...> [\"v1,v2,...\" ...]]");
                return 2;
            }
            try
            {
                return Run(args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("refused: " + e.Message.Trim());
                return 1;
            }
        }

        private static int Run(string[] args)
        {
            DDIXLib.IDdi ddi = D7DCCXLib.D7ConnectionFromCacheServerXClass.CreateDriver(args[0]);
            ddi.SetQuietMode(true);
            ddi.Connect(args[1], args.Length > 2 ? args[2] : string.Empty, args.Length > 3 ? args[3] : string.Empty);
            try
            {
                bool write = args.Length > 6 && args[4] == "-write";
                if (write)
                    Write((DDIXLib.IFcf)ddi, args[5], args[6], args.Skip(7).ToArray());
                var roots = new System.Collections.Generic.List<string>();
                var tables = new System.Collections.Generic.List<string>();
                Console.WriteLine("Tables:");
                ListRows(ddi, ddi.FirstTable(string.Empty), roots);
                // the tables under each root entry (e.g. the queries of a project), for a driver with levels
                foreach (string root in roots)
                    ListRows(ddi, ddi.FirstTable(root), tables);
                if (tables.Count == 0)
                    tables = roots;
                // down to the driver's shortest table path (e.g. project.dataset.table): its MinLevel
                int minLevel = ZalviRo.Data.Ddi.Unsafe.Helpers.BuildDdiConnectionInfoFromVariant(ddi.GetInfo(30000, 0)).MinLevel;
                for (int level = 2; level < minLevel && tables.Count > 0; level++)
                {
                    var next = new System.Collections.Generic.List<string>();
                    foreach (string path in tables)
                        ListRows(ddi, ddi.FirstTable(path), next);
                    tables = next;
                }
                for (int t = 0; t < tables.Count; t++)
                {
                    Console.WriteLine("Columns of " + tables[t] + ":");
                    int columns;
                    try
                    {
                        columns = ddi.FirstColumn(tables[t]);
                        ListRows(ddi, columns, null);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("  refused: " + e.Message.Trim());
                        continue;
                    }
                    // no columns: a level (e.g. a web menu's folder); the tables under it are listed too
                    if (columns == 0)
                    {
                        Console.WriteLine("Tables under " + tables[t] + ":");
                        ListRows(ddi, ddi.FirstTable(tables[t]), tables);
                    }
                }
                if (args.Length > 4 && !write)
                {
                    Console.WriteLine("Query: " + args[4]);
                    ddi.AbortIntegration(); // ends the column listing, as the engine does before a query
                    bool more = ddi.FirstData(args[4]);
                    short count = ddi.GetFieldCount();
                    var names = new string[count];
                    for (short i = 1; i <= count; i++)
                    {
                        int type, len, nul; short dec;
                        names[i - 1] = ddi.Describe(i, out type, out len, out dec, out nul);
                    }
                    Console.WriteLine(string.Join("\t", names));
                    for (; more; more = ddi.NextData())
                        Console.WriteLine(RowText(ddi, count));
                }
            }
            finally
            {
                ((DDIXLib.IDdiEx)ddi).Disconnect();
            }
            return 0;
        }

        /// <summary>
        /// Writes the rows (values separated by ',') into the destination table, created where it is missing
        /// (mode 2), with the fields given as name:type.
        /// </summary>
        private static void Write(DDIXLib.IFcf fcf, string table, string fields, string[] rows)
        {
            Console.WriteLine("Write " + rows.Length + " rows into " + table);
            fcf.OpenDestinationTable(2, table, string.Empty, fields.Split(',').Select(field => (object)new Field
            {
                Name = field.Split(':')[0],
                Type = (short)(ZalviRo.Data.Ddi.Common.DdiColumnType)Enum.Parse(typeof(ZalviRo.Data.Ddi.Common.DdiColumnType), "ddi" + field.Split(':')[1], true)
            }).ToArray(), null);
            foreach (string row in rows)
                fcf.WriteDestinationTable(row.Split(','));
            fcf.CloseDestinationTable(false);
        }

        /// <summary>A field of a destination table, as the engine describes it to the driver.</summary>
        private class Field : DDIXCOLLLib.IDdiOneFieldDescription
        {
            public string Name { get; set; }
            public short Type { get; set; }
        }

        /// <summary>
        /// Prints the rows of a table or column listing (the driver's current row is the first one);
        /// keeps the first field of each row in <paramref name="firstFields"/> when given.
        /// </summary>
        private static void ListRows(DDIXLib.IDdi ddi, int rows, System.Collections.Generic.List<string> firstFields)
        {
            short count = ddi.GetFieldCount();
            for (int row = 0; row < rows; row++)
            {
                if (row > 0 && !ddi.NextData())
                    break;
                Console.WriteLine("  " + RowText(ddi, count));
                if (firstFields != null)
                    firstFields.Add(ddi.GetData(1));
            }
        }

        private static string RowText(DDIXLib.IDdi ddi, short count)
        {
            var values = new string[count];
            for (short i = 1; i <= count; i++)
            {
                string value = ddi.GetData(i);
                values[i - 1] = value == "\x0001" ? "NULL" : value;
            }
            return string.Join("\t", values);
        }
    }
}
