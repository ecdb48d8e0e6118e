/*
 * Writes a pivot table, received as JSON, into an XLSX workbook through native functions of
 * outXLSX.dll. LoadPivotData must run first, because it stores the style and row arrays that
 * ExportToExcel reads. ExportToExcel copies a template workbook to the target path and opens it to
 * get a handle. It then registers one style id per JSON style plus a blank style, and walks the
 * rows cell by cell, writing strings, numbers or formulas built by the protected helpers. The
 * helpers turn zero-based JSON indexes into A1 references. Row and column spans are tracked per
 * column so that covered cells are filled blank, and the handle is closed on success and on error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;

namespace DVWEB
{
    /// <summary>
    /// Export of pivot table in XPT format
    /// </summary>
    public class DWXPTExport
    {
        /// <summary>
        /// XLSX file path
        /// </summary>
        private static string modelXLSXPath = Path.Combine(Global.RENRINOInstallFolder, "outXLSX");

        /// <summary>
        /// dll name
        /// </summary>
        private const string outXLSXDllPath = "outXLSX.dll";

        /// <summary>
        /// Opens the workbook at filePath on the named sheet and returns a handle for the other
        /// calls; ExportToExcel treats 0 as failure.
        /// </summary>
        [DllImport(outXLSXDllPath, EntryPoint = "LoadXLSXFile", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern long LoadXLSXFile([MarshalAs(UnmanagedType.LPWStr)] string filePath, [MarshalAs(UnmanagedType.LPWStr)] string sheetName);

        /// <summary>
        /// Registers a cell style and returns its id, and ExportToExcel treats a negative result as
        /// failure. Colors are passed in the form made by RGBA2ARGB, or as null to leave them
        /// unset.
        /// </summary>
        [DllImport(outXLSXDllPath, EntryPoint = "GetStyleXFId", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern long GetStyleXFId(long hXLSX, 
            [MarshalAs(UnmanagedType.LPWStr)] string rgbaBgColor, [MarshalAs(UnmanagedType.LPWStr)] string rgbaFgColor, 
            [MarshalAs(UnmanagedType.LPWStr)] string hAlign, [MarshalAs(UnmanagedType.LPWStr)] string vAlign, [MarshalAs(UnmanagedType.Bool)] bool bBold, [MarshalAs(UnmanagedType.LPWStr)] string pattern, [MarshalAs(UnmanagedType.Bool)] bool bBorder);

        /// <summary>
        /// Each cell setter takes a 1-based row and column and a style id as text; ExportToExcel
        /// treats any result above 0 as an error.
        /// </summary>
        [DllImport(outXLSXDllPath, EntryPoint = "SetCellNumValue", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern long SetCellNumValue(long hXLSX, [MarshalAs(UnmanagedType.I4)] int row, [MarshalAs(UnmanagedType.I4)] int col,
            [MarshalAs(UnmanagedType.R8)] double value, [MarshalAs(UnmanagedType.LPWStr)] string XFId);

        [DllImport(outXLSXDllPath, EntryPoint = "SetCellStrValue", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern long SetCellStrValue(long hXLSX, [MarshalAs(UnmanagedType.I4)] int row, [MarshalAs(UnmanagedType.I4)] int col,
            [MarshalAs(UnmanagedType.LPWStr)] string value, [MarshalAs(UnmanagedType.LPWStr)] string XFId);

        [DllImport(outXLSXDllPath, EntryPoint = "SetCellFormula", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern long SetCellFormula(long hXLSX, [MarshalAs(UnmanagedType.I4)] int row, [MarshalAs(UnmanagedType.I4)] int col,
            [MarshalAs(UnmanagedType.LPWStr)] string formula, [MarshalAs(UnmanagedType.LPWStr)] string XFId);

        /// <summary>
        /// Merges the inclusive 1-based rectangle from fromRow, fromCol to toRow, toCol.
        /// </summary>
        [DllImport(outXLSXDllPath, EntryPoint = "MergeCells", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern long MergeCells(long hXLSX, [MarshalAs(UnmanagedType.I4)] int fromRow, [MarshalAs(UnmanagedType.I4)] int fromCol,
            [MarshalAs(UnmanagedType.I4)] int toRow, [MarshalAs(UnmanagedType.I4)] int toCol);

        /// <summary>
        /// Ends work on the handle; ExportToExcel reports a result above 0 as a failure to save the
        /// file.
        /// </summary>
        [DllImport(outXLSXDllPath, EntryPoint = "CloseXLSXArchive", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern long CloseXLSXArchive(long hXLSX);

        /// <summary>
        /// Row array
        /// </summary>
        private JArray rowArray;
        /// <summary>
        /// Style array
        /// </summary>
        private JArray styleArray;

        /// <summary>
        /// Load data to be written
        /// </summary>
        /// <param name="json">Data in json format</param>
        public void LoadPivotData(string json)
        {
            try
            {
                // Expects an object whose styles array holds style objects (co, bg, fw, ha, p) and
                // whose table array holds rows, each an array of cell objects (s, v, rs, cs), as
                // read by ExportToExcel.
                JObject exportObject = JObject.Parse(json);
                this.styleArray = (JArray)exportObject["styles"];
                // Both arrays must be set before ExportToExcel runs, since it reads them directly.
                this.rowArray = (JArray)exportObject["table"];
            }
            catch (Exception e)
            {
                // Parse and cast errors are rethrown as a plain Exception carrying only the
                // original message.
                throw (new Exception(string.Format("An error occured when loading Pivot Data Table - {0}", e.Message)));
            }
        }

        /// <summary>
        /// Convert RGBA color to ARGB
        /// </summary>
        /// <param name="argbColor">RGBA color</param>
        /// <returns></returns>
        protected static string RGBA2ARGB(string argbColor)
        {
            // Input is expected as a leading mark followed by RRGGBBAA, at least eight characters
            // long. The alpha from index 7 moves to the front and the six color digits follow it,
            // so #FF000080 gives 80FF0000.
            return (argbColor.Substring(7) + argbColor.Substring(1, 6)).ToUpper();
        }
        /// <summary>
        /// Compute cell A1 reference
        /// </summary>
        /// <param name="row">Row of cell</param>
        /// <param name="col">Col of cell</param>
        /// <returns></returns>
        protected static string GetA1Cell(int row, int col)
        {
            string resultCol = string.Empty;
            // Works on a 0-based value, so each pass maps 0..25 to A..Z and the next letter is
            // found after subtracting one, which gives bijective base-26 column letters.
            int val = col - 1;
            while (val >= 0)
            {
                int q = val / 26;
                int m = val % 26;
                // Example: col 28 gives val 27, so m is 1, which adds B, and val becomes 0; then m
                // is 0, which prepends A, ending with AB, and row 3 yields AB3.
                resultCol = ((char)(0x41 + m)).ToString() + resultCol;
                val = q - 1;
            }
            return (string.Format("{0}{1}", resultCol, row.ToString()));
        }
        /// <summary>
        /// Compute A1 range for column
        /// </summary>
        /// <param name="row">Row</param>
        /// <param name="colMin">Start column</param>
        /// <param name="colMax">End column</param>
        /// <returns></returns>
        protected static string GetColumnRange(int row, int colMin, int colMax)
        {
            // Gives a same-row range: row 5 with columns 1 to 3 gives A5:C5.
            return (string.Format("{0}:{1}", GetA1Cell(row, colMin), GetA1Cell(row, colMax)));
        }
        /// <summary>
        /// Compute columns enumeration
        /// </summary>
        /// <param name="row">Row</param>
        /// <param name="cols">Columns</param>
        /// <returns></returns>
        protected static string GetColumnCellsEnum(int row, int[] cols)
        {
            // cols must hold at least one entry; the result is a comma-separated list, such as
            // A5,C5 for row 5 with columns 1 and 3.
            StringBuilder cellsRefs = new StringBuilder(GetA1Cell(row, cols[0]));
            for (int i = 1; i < cols.Count(); i++)
            {
                cellsRefs.Append(",");
                cellsRefs.Append(GetA1Cell(row, cols[i]));
            }
            return cellsRefs.ToString();
        }
        /// <summary>
        /// Compute A1 range for row
        /// </summary>
        /// <param name="col">Column</param>
        /// <param name="rowMin">Start row</param>
        /// <param name="rowMax">End row</param>
        /// <returns></returns>
        protected static string GetRowRange(int col, int rowMin, int rowMax)
        {
            // Gives a same-column range: column 2 with rows 1 to 4 gives B1:B4.
            return (string.Format("{0}:{1}", GetA1Cell(rowMin, col), GetA1Cell(rowMax, col)));
        }
        /// <summary>
        /// Compute rows enumeration
        /// </summary>
        /// <param name="col">Column</param>
        /// <param name="rows">Rows</param>
        /// <returns></returns>
        protected static string GetRowCellsEnum(int col, int[] rows)
        {
            // rows must hold at least one entry; the references are joined with commas in the
            // given order.
            StringBuilder cellsRefs = new StringBuilder(GetA1Cell(rows[0], col));
            for (int i = 1; i < rows.Count(); i++)
            {
                cellsRefs.Append(",");
                cellsRefs.Append(GetA1Cell(rows[i], col));
            }
            return cellsRefs.ToString();
        }
        /// <summary>
        /// Build SUM formula
        /// </summary>
        /// <param name="v">Value object</param>
        /// <param name="row">Row</param>
        /// <param name="col">Col</param>
        /// <returns></returns>
        protected static string BuildSumFormula(JObject v, int row, int col)
        {
            // If v has neither c nor r, or they hold another JSON type, the result is SUM() with
            // nothing inside.
            string resultRefsList = string.Empty;
            //Cell -based
            if (v["c"] != null)
            {
                JToken cells = v["c"];
                //range
                if (cells.Type == JTokenType.Object)
                {
                    // An object c holds 0-based min and max column indexes, each shifted by one;
                    // at row 5, {min:0,max:2} gives SUM(A5:C5).
                    resultRefsList = GetColumnRange(row, (int)cells["min"] + 1, (int)cells["max"] + 1);
                }
                //enumeration
                else if (cells.Type == JTokenType.Array)
                {
                    // An array c lists 0-based columns; at row 5, [0,2] gives SUM(A5,C5).
                    resultRefsList = GetColumnCellsEnum(row, cells.Select(i => (int)i + 1).ToArray());
                }
            }
            //Row -based
            else if (v["r"] != null)
            {
                JToken rows = v["r"];
                //range
                if (rows.Type == JTokenType.Object)
                {
                    // Ranges in r run down the current column; in column 2, {min:0,max:3} gives
                    // SUM(B1:B4).
                    resultRefsList = GetRowRange(col, (int)rows["min"] + 1, (int)rows["max"] + 1);
                }
                //enumeration
                else if (rows.Type == JTokenType.Array)
                {
                    resultRefsList = GetRowCellsEnum(col, rows.Select(i => (int)i + 1).ToArray());
                }
            }
            return string.Format("SUM({0})", resultRefsList);
        }
       /// <summary>
       /// Build cell reference for %
       /// </summary>
       /// <param name="v">Value object</param>
       /// <param name="row">Row</param>
       /// <param name="col">Col</param>
       /// <returns></returns>
        protected static string BuildPercentFormula(JObject v, int row, int col)
        {
            string refPercent = string.Empty;
            // {0} is the base cell and {1} the compared cell. The result is blank when either cell
            // is zero or empty, and otherwise it is the relative change ({1}-{0})/{0}.
            string formula = "IF(OR({1}=0,{0}=0,{0}=\"\",{1}=\"\"),\"\",({1}-{0})/{0})";
            //Cell -based
            if (v["c"] != null)
            {
                JToken cells = v["c"];
                // c holds two 0-based columns in the current row; at row 2, [0,1] makes A2 the
                // base cell and B2 the compared cell.
                refPercent = string.Format(formula, GetA1Cell(row, (int)cells[0] + 1), GetA1Cell(row, (int)cells[1] + 1));
            }
            //Row -based
            else if (v["r"] != null)
            {
                JToken rows = v["r"];
                // r holds two 0-based rows in the current column; with neither key present, the
                // method returns an empty formula.
                refPercent = string.Format(formula, GetA1Cell((int)rows[0] + 1, col), GetA1Cell((int)rows[1] + 1, col));
            }
            return refPercent;
        }
        /// <summary>
        /// Build cell reference for Diff
        /// </summary>
        /// <param name="v">Value object</param>
        /// <param name="row">Row</param>
        /// <param name="col">Col</param>
        /// <returns></returns>
        protected static string BuildDiffFormula(JObject v, int row, int col)
        {
            string refDiff = string.Empty;
            // Empty cells count as 0, and the result is {1} minus {0}, or blank when that
            // difference is zero; A2 empty and B2 = 7 gives 7.
            string formula = "IF(IF({1}=\"\",0,{1})-IF({0}=\"\",0,{0})=0,\"\",IF({1}=\"\",0,{1})-IF({0}=\"\",0,{0}))";
            //Cell -based
            if (v["c"] != null)
            {
                JToken cells = v["c"];
                // Indexes are read as in BuildPercentFormula: the first entry is subtracted from
                // the second.
                refDiff = string.Format(formula, GetA1Cell(row, (int)cells[0] + 1), GetA1Cell(row, (int)cells[1] + 1));
            }
            //Row -based
            else if (v["r"] != null)
            {
                JToken rows = v["r"];
                refDiff = string.Format(formula, GetA1Cell((int)rows[0] + 1, col), GetA1Cell((int)rows[1] + 1, col));
            }
            return refDiff;
        }

        /// <summary>
        /// Generate export file using its path
        /// </summary>
        /// <param name="filepath">Output file name</param>
        public void ExportToExcel(string filepath)
        {
            // Declared outside the try so that the catch block can close a handle opened before
            // the failure.
            long handleXLSX = 0;
            try
            {
                // The output folder is created if needed, and the template is copied over any
                // existing file, so the native calls edit the copy.
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                System.IO.File.Copy(modelXLSXPath, filepath, true);

                // The sheet name comes from the resources.
                handleXLSX = LoadXLSXFile(filepath, Resources.Resources.DefaultSheetName);
                if (handleXLSX == 0)
                {
                    throw new Exception("Cannot create/load XLSX file");
                }

                //Styles
                string resXF;
                // rgResXF keeps style ids in the same order as styleArray, so a cell's s value
                // indexes straight into it.
                string[] rgResXF = new string[this.styleArray.Count];
                int c = 0;
                foreach (var s in this.styleArray)
                {
                    string co = null; //Not specified --> Windows default
                    if (s["co"] != null)
                    {
                        co = DWXPTExport.RGBA2ARGB((string)s["co"]);
                    }
                    string bg = null; //Not specified --> Windows default
                    if (s["bg"] != null )
                    {
                        bg = RGBA2ARGB((string)s["bg"]);
                    }
                    bool bold = false;
                    if (s["fw"] != null && (string)s["fw"] == "bold")
                    {
                        bold = true;
                    }
                    // Horizontal alignment defaults to left; every style registered here uses
                    // center vertical alignment and a border.
                    string ha = "left";
                    if (s["ha"] != null)
                    {
                        ha = (string)s["ha"];
                    }
                    string p = null; //Not specified --> Windows default
                    if (s["p"] != null)
                    {
                        p = (string)s["p"];
                    }

                    long XFId = GetStyleXFId(handleXLSX, bg, co, ha, "center", bold, p, true);
                    if (XFId < 0)
                    {
                        throw new Exception("Cannot create styles)");
                    }
                    resXF = XFId.ToString();
                    rgResXF[c++] = resXF;
                }

                // Blank style for placeholder cells: columns covered by a span from above, extra
                // columns of a column span, and padding at the end of a row.
                long BLANK_XFId = GetStyleXFId(handleXLSX, null, null, "left", "center", false, null, true);
                if (BLANK_XFId < 0)
                {
                    throw new Exception("Cannot create styles)");
                }
                string resBlankXF = BLANK_XFId.ToString();

                // The column count comes from the first row only, adding each cell's cs or 1;
                // cells with cs 2, none and cs 3 give 6.
                int colCount = 0;
                foreach (var cols in ((JArray)this.rowArray.First))
                {
                    if (cols["cs"] != null)
                    {
                        colCount += (int)cols["cs"];
                    }
                    else
                    {
                        colCount++;
                    }
                }
                // rgspan holds, for each column, one plus the number of further rows a span from
                // above still covers; a value above 1 means the column is taken in the current
                // row.
                int[] rgspan = Enumerable.Repeat<int>(1, colCount).ToArray();
                int rowIndex = 1;
                int colIndex = 1;
                resXF = "";
                foreach (var row in this.rowArray)
                {
                    foreach (var col in (JArray)row)
                    {
                        // Before the next JSON cell is placed, columns still covered by a row span
                        // are filled blank and skipped; the loop stops at the first free column.
                        for (; colIndex <= colCount; colIndex++)
                        {
                            if (rgspan[colIndex - 1] > 1)
                            {
                                if (SetCellStrValue(handleXLSX, rowIndex, colIndex, string.Empty, resBlankXF) > 0)
                                {
                                    throw new Exception(string.Format("Error when setting cell value at row {0}, col {1}", rowIndex, colIndex));
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        // s is required and must be a valid index into the styles array.
                        int styleCol = (int)col["s"];
                        resXF = rgResXF[styleCol];
                        long res = 0;
                        // Values of other JSON types, such as booleans or objects without f, write
                        // nothing but still take up their columns and spans.
                        if (col["v"] == null || col["v"].Type == JTokenType.Null)
                        {
                            res = SetCellStrValue(handleXLSX, rowIndex, colIndex, string.Empty, resXF);
                        }
                        else if (col["v"].Type == JTokenType.String)
                        {
                            res = SetCellStrValue(handleXLSX, rowIndex, colIndex, (string)col["v"], resXF);
                        }
                        else if (col["v"].Type == JTokenType.Float || col["v"].Type == JTokenType.Integer)
                        {
                            res = SetCellNumValue(handleXLSX, rowIndex, colIndex, (double)col["v"], resXF);
                        }
                        else if (col["v"].Type == JTokenType.Object && col["v"]["f"] != null)
                        {
                            string formula = string.Empty;
                            // An unknown f leaves the formula empty, and that empty formula is
                            // still passed to SetCellFormula.
                            switch ((string)col["v"]["f"])
                            {
                                case "sum":
                                    formula = DWXPTExport.BuildSumFormula((JObject)col["v"], rowIndex, colIndex);
                                    break;
                                case "percent":
                                    formula = DWXPTExport.BuildPercentFormula((JObject)col["v"], rowIndex, colIndex);
                                    break;
                                case "diff":
                                    formula = DWXPTExport.BuildDiffFormula((JObject)col["v"], rowIndex, colIndex);
                                    break;
                            }
                            res = SetCellFormula(handleXLSX, rowIndex, colIndex, formula, resXF);
                        }

                        if (res > 0)
                        {
                            throw new Exception(string.Format("Error when setting cell value at row {0}, col {1}", rowIndex, colIndex));
                        }
                        int rspan = 1;
                        if (col["rs"] != null)
                        {
                            rspan = (int)col["rs"];
                        }
                        int cspan = 1;
                        if (col["cs"] != null)
                        {
                            cspan = (int)col["cs"];
                        }
                        // Each column the cell spans gains rspan, and the decrement at row end
                        // keeps it above 1 for the next rspan - 1 rows. For example, rs 3 in
                        // column 1 raises 1 to 4, which drops to 3, 2 and 1 after rows 1, 2 and 3,
                        // so rows 2 and 3 skip that column.
                        for (int indexCSpan = colIndex; indexCSpan < colIndex + cspan; ++indexCSpan)
                        {
                            rgspan[indexCSpan - 1] += rspan;
                        }
                        if (rspan > 1 || cspan > 1)
                        {
                            // The merge covers rows rowIndex to rowIndex+rspan-1 and columns
                            // colIndex to colIndex+cspan-1, inclusive.
                            MergeCells(handleXLSX, rowIndex, colIndex, rowIndex + rspan - 1, colIndex + cspan - 1);
                        }
                        // The remaining columns of a column span get blank cells with the blank
                        // style.
                        for (int i = colIndex + 1; i < colIndex + cspan; ++i)
                        {
                            if (SetCellStrValue(handleXLSX, rowIndex, i, string.Empty, resBlankXF) > 0)
                            {
                                throw new Exception(string.Format("Error when setting cell value at row {0}, col {1}", rowIndex, i));
                            }
                        }
                        colIndex += cspan;
                    }
                    // Columns left after the row's last cell are filled blank up to colCount.
                    while (colIndex <= colCount)
                    {
                        if (SetCellStrValue(handleXLSX, rowIndex, colIndex++, string.Empty, resBlankXF) > 0)
                        {
                            throw new Exception(string.Format("Error when setting cell value at row {0}, col {1}", rowIndex, colIndex));
                        }
                    }
                    // Ends the row by removing one row from every column's span counter.
                    for (int i = 0; i < colCount; ++i)
                    {
                        --rgspan[i];
                    }
                    colIndex = 1;
                    rowIndex++;
                }

                // handleXLSX is zeroed before the check, so the catch block does not close the
                // handle a second time if the save is reported as failed.
                long closeRes = handleXLSX > 0 ? CloseXLSXArchive(handleXLSX) : 0;
                handleXLSX = 0;
                if (closeRes > 0)
                {
                    throw new Exception("Error when saving XLSX file");
                }
            }
            catch (Exception e)
            {
                // The handle, if still open, is closed on any error before rethrowing. The close result is
                // ignored, and the new exception keeps only the original message.
                if (handleXLSX > 0)
                {
                    CloseXLSXArchive(handleXLSX);
                }
                throw new Exception(string.Format("An error occured when generating XLSX File - {0}", e.Message));
            }
        }
    }
}
