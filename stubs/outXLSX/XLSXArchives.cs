// Stand-in for the product's native outXLSX.dll (Windows): the managed half. The native half
// (outXLSX.c, built by gcc into liboutXLSX.so) receives DWXPTExport's calls and hands each one to the
// static method of the same name here; the workbook is written with 100's .xlsx writer
// (SAXExcelTabularDataWriter) into the copy of the model workbook that the caller made. Values and
// formulas are written, merged ranges kept; cell styles are not (every style is the workbook's default).
using System;
using System.Collections.Generic;
using System.Linq;
using DDIXLib;
using DocumentFormat.OpenXml.Packaging;
using ZalviRo.Microsoft.DocumentFormat.OpenXml;
using Ex = DocumentFormat.OpenXml.Spreadsheet;

namespace outXLSX
{
    public static class XLSXArchives
    {
        class Archive
        {
            public string FilePath, SheetName;
            public int Styles;
            public readonly SortedDictionary<int, SortedDictionary<int, object>> Rows = new SortedDictionary<int, SortedDictionary<int, object>>();
            public readonly List<string> Merges = new List<string>();
        }

        /// <summary>A formula as the caller gave it (written after the values, as 100's writer writes values only).</summary>
        class Formula
        {
            public string Text;
        }

        static readonly Dictionary<long, Archive> _archives = new Dictionary<long, Archive>();
        static long _lastHandle;

        static Archive Get(long hXLSX)
        {
            lock (_archives)
                return _archives[hXLSX];
        }

        /// <summary>Opens the workbook (a copy of a model); 0 when it cannot be read.</summary>
        public static long LoadXLSXFile(string filePath, string sheetName)
        {
            try
            {
                using (SpreadsheetDocument.Open(filePath, false)) { }
            }
            catch (Exception)
            {
                return 0;
            }
            lock (_archives)
            {
                _archives[++_lastHandle] = new Archive { FilePath = filePath, SheetName = sheetName };
                return _lastHandle;
            }
        }

        /// <summary>The id of a cell style; here each asked style gets an id of its own, written as the default one.</summary>
        public static long GetStyleXFId(long hXLSX, string rgbaBgColor, string rgbaFgColor, string hAlign, string vAlign, bool bBold, string pattern, bool bBorder)
        {
            Archive a = Get(hXLSX);
            return a.Styles++;
        }

        static long Set(long hXLSX, int row, int col, object value)
        {
            if (row < 1 || col < 1)
                return 1;
            Archive a = Get(hXLSX);
            SortedDictionary<int, object> cells;
            if (!a.Rows.TryGetValue(row, out cells))
                a.Rows[row] = cells = new SortedDictionary<int, object>();
            cells[col] = value;
            return 0;
        }

        public static long SetCellNumValue(long hXLSX, int row, int col, double value, string XFId)
        {
            return Set(hXLSX, row, col, value);
        }

        public static long SetCellStrValue(long hXLSX, int row, int col, string value, string XFId)
        {
            return Set(hXLSX, row, col, value ?? string.Empty);
        }

        public static long SetCellFormula(long hXLSX, int row, int col, string formula, string XFId)
        {
            return Set(hXLSX, row, col, new Formula { Text = formula });
        }

        public static long MergeCells(long hXLSX, int fromRow, int fromCol, int toRow, int toCol)
        {
            Archive a = Get(hXLSX);
            a.Merges.Add(Helpers.GetExcelColumnName(fromCol) + fromRow + ":" + Helpers.GetExcelColumnName(toCol) + toRow);
            return 0;
        }

        /// <summary>Writes the cells into the workbook and closes it; above 0 when the save failed.</summary>
        public static long CloseXLSXArchive(long hXLSX)
        {
            Archive a;
            lock (_archives)
            {
                if (!_archives.TryGetValue(hXLSX, out a))
                    return 1;
                _archives.Remove(hXLSX);
            }
            try
            {
                int width = a.Rows.Count == 0 ? 0 : a.Rows.Values.Max(r => r.Keys.Max());
                ISAXExcelTabularDataWriter writer = new SAXExcelTabularDataWriterProvider().CreateNew(a.FilePath, a.SheetName, a.FilePath, CreateWriterFlags.KeepSheet1 | CreateWriterFlags.DisableAutomaticGCCollect);
                try
                {
                    writer.PrepareToWrite(0, 0, new DDI_DataTypes[width], new uint[width]);
                    int next = 1;
                    foreach (KeyValuePair<int, SortedDictionary<int, object>> row in a.Rows)
                    {
                        // the writer goes row after row from its first row: rows left out are written empty
                        for (; next < row.Key; next++)
                            writer.WriteEx(new object[0], new DDI_DataTypes[0], new uint[0]);
                        var data = new object[width];
                        var types = new DDI_DataTypes[width];
                        for (int c = 0; c < width; c++)
                        {
                            object v;
                            row.Value.TryGetValue(c + 1, out v);
                            data[c] = v is Formula ? null : v;
                            types[c] = v is double ? DDI_DataTypes.TYP_FLOAT : DDI_DataTypes.TYP_CHAR;
                        }
                        writer.WriteEx(data, types, new uint[width]);
                        next++;
                    }
                }
                finally
                {
                    writer.Close();
                }
                WriteFormulasAndMerges(a);
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        static void WriteFormulasAndMerges(Archive a)
        {
            var formulas = a.Rows.SelectMany(r => r.Value.Where(c => c.Value is Formula)
                .Select(c => new { Row = r.Key, Ref = Helpers.GetExcelColumnName(c.Key) + r.Key, ((Formula)c.Value).Text })).ToList();
            if (formulas.Count == 0 && a.Merges.Count == 0)
                return;
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(a.FilePath, true))
            {
                WorkbookPart workbook = doc.WorkbookPart;
                Ex.Sheet sheet = workbook.Workbook.Descendants<Ex.Sheet>().FirstOrDefault(s => a.SheetName == null || string.Equals(s.Name, a.SheetName, StringComparison.OrdinalIgnoreCase));
                Ex.Worksheet ws = ((WorksheetPart)workbook.GetPartById(sheet.Id)).Worksheet;
                Ex.SheetData data = ws.GetFirstChild<Ex.SheetData>();
                foreach (var f in formulas)
                {
                    Ex.Row row = data.Elements<Ex.Row>().First(r => r.RowIndex == (uint)f.Row);
                    var cell = new Ex.Cell(new Ex.CellFormula(f.Text)) { CellReference = f.Ref };
                    // the cells of a row stay in the order of their columns
                    Ex.Cell after = row.Elements<Ex.Cell>().LastOrDefault(c => Column(c.CellReference) < Column(f.Ref));
                    if (after == null) row.PrependChild(cell); else after.InsertAfterSelf(cell);
                }
                if (a.Merges.Count > 0)
                {
                    var merges = new Ex.MergeCells(a.Merges.Select(m => new Ex.MergeCell { Reference = m }));
                    ws.InsertAfter(merges, data);
                }
                ws.Save();
            }
        }

        static int Column(string cellReference)
        {
            int n = 0;
            foreach (char ch in cellReference.TakeWhile(char.IsLetter))
                n = n * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
            return n;
        }
    }
}
