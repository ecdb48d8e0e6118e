using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using Newtonsoft.Json.Linq;
using DVBLL;

namespace DVWEB
{
    /// <summary>
    /// Writes a pivot table, sent as JSON by the client, into a copy of a template XLSX file
    /// through the native outXLSX library. LoadPivotData must be called before ExportToExcel.
    /// </summary>
    public class DWXPTExport
    {
        // outXLSX is a project used to manage XLSX export
        private static string modelXLSXPath = Path.Combine(Global.RENRINOInstallFolder, "outXLSX");
        private const string outXLSXDllPath = "outXLSX.dll";
        [DllImport(outXLSXDllPath, CharSet = CharSet.Unicode, EntryPoint = "LoadXLSXFile", CallingConvention = CallingConvention.Cdecl)]
        static extern long LoadXLSXFile(string filePath, string sheetName);
        [DllImport(outXLSXDllPath, CharSet = CharSet.Unicode, EntryPoint = "GetStyleXFId", CallingConvention = CallingConvention.Cdecl)]
        static extern long GetStyleXFId(long hXLSX, string rgbaBgColor, string rgbaFgColor, string hAlign, string vAlign, bool bBold, string pattern, bool bBorder);
        [DllImport(outXLSXDllPath, CharSet = CharSet.Unicode, EntryPoint = "SetCellNumValue", CallingConvention = CallingConvention.Cdecl)]
        static extern long SetCellNumValue(long hXLSX, int row, int col, double value, string XFId);
        [DllImport(outXLSXDllPath, CharSet = CharSet.Unicode, EntryPoint = "SetCellStrValue", CallingConvention = CallingConvention.Cdecl)]
        static extern long SetCellStrValue(long hXLSX, int row, int col, string value, string XFId);
        [DllImport(outXLSXDllPath, CharSet = CharSet.Unicode, EntryPoint = "SetCellFormula", CallingConvention = CallingConvention.Cdecl)]
        static extern long SetCellFormula(long hXLSX, int row, int col, string formula, string XFId);
        [DllImport(outXLSXDllPath, CharSet = CharSet.Unicode, EntryPoint = "MergeCells", CallingConvention = CallingConvention.Cdecl)]
        static extern long MergeCells(long hXLSX, int fromRow, int fromCol, int toRow, int toCol);
        [DllImport(outXLSXDllPath, CharSet = CharSet.Unicode, EntryPoint = "CloseXLSXArchive", CallingConvention = CallingConvention.Cdecl)]
        static extern long CloseXLSXArchive(long hXLSX);

        private JArray rowArray;
        private JArray styleArray;

        /// <summary>Load JSON extact from client into a C# Array</summary>
        /// <param name="json">a valid JSON extract of Pivot Table structure</param>
        public void LoadPivotData(string json)
        {
            try
            {
                JObject pTable = JObject.Parse(json);

                styleArray = (JArray)pTable["styles"];
                rowArray = (JArray)pTable["table"];
            }
            catch (Exception ex)
            {
                // Only the message of the parse or cast error is kept in the new exception.
                throw new Exception(string.Format("An error occured when loading Pivot Data Table - {0}", ex.Message));
            }
        }

        /// <summary>Change the format of the RGB passed by Javascript ("rgba(102,102,255,1)") to what is employed by XLSXLIB (ARGB hexadecimal - "FF6767FF")</summary>
        /// <param name="argbColor">a valid javascript rgba color string with format like rgba(102,102,255,1)".</param>
        /// <returns>Returns the rgba(102,102,255,1) transformed into FF6767FF.</returns>
        protected static string RGBA2ARGB(string argbColor)
        {
            // Moves the two characters after position 7 in front of the six characters after the
            // first one. For example, "#6767FFFF" becomes "FF6767FF", the alpha byte first.
            string color = argbColor.Substring(7) + argbColor.Substring(1, 6);
            return color.ToUpper();
        }

        /// <summary>Build A1 cell address string</summary>
        /// <param name="row">Row index number (starting at 1, from top).</param>
        /// <param name="col">Column number (starting at 1, from left).</param>
        /// <returns>Returns a string such as 'A1'.</returns>
        protected static string GetA1Cell(int row, int col)
        {
            string alpha = string.Empty;
            // Converts to bijective base 26, where subtracting 1 at each step gives letters
            // without a zero digit. Column 1 gives "A", 26 gives "Z", 27 gives "AA", and row 3
            // with column 28 gives "AB3".
            int i = col - 1;
            while (i >= 0)
            {
                int quotient = i / 26;
                int remainder = i % 26;
                // 65 is the ASCII code of 'A'
                alpha = (char)(65 + remainder) + alpha;
                i = quotient - 1;
            }
            return string.Format("{0}{1}", alpha, row.ToString());
        }

        /// <summary>Returns range within a row from colMin to colMax</summary>
        /// <param name="row">Row index number (starting at 1, from top).</param>
        /// <param name="colMin">Minimum column number.</param>
        /// <param name="colMax">Maximum column number.</param>
        /// <returns>Returns a string such as 'A15:B15'.</returns>
        protected static string GetColumnRange(int row, int colMin, int colMax)
        {
            return string.Format("{0}:{1}", GetA1Cell(row, colMin), GetA1Cell(row, colMax));
        }

        /// <summary>Returns enumeration, separated by commas of the addresses of cells of a row</summary>
        /// <param name="row">Row index number (starting at 1, from top).</param>
        /// <param name="cols">Array of column numbers.</param>
        /// <returns>Returns a string such as 'A15,C15'.</returns>
        protected static string GetColumnCellsEnum(int row, int[] cols)
        {
            // cols must hold at least one element, otherwise cols[0] throws.
            StringBuilder sb = new StringBuilder(GetA1Cell(row, cols[0]));
            for (int i = 1; i < cols.Count(); i++)
            {
                sb.Append(",");
                sb.Append(GetA1Cell(row, cols[i]));
            }
            return sb.ToString();
        }

        /// <summary>Returns range within a column from rowMin to rowMax</summary>
        /// <param name="col">Column number.</param>
        /// <param name="rowMin">Minimum row number.</param>
        /// <param name="rowMax">Maximum row number.</param>
        /// <returns>Returns a string such as 'A1:A5'.</returns>
        protected static string GetRowRange(int col, int rowMin, int rowMax)
        {
            return string.Format("{0}:{1}", GetA1Cell(rowMin, col), GetA1Cell(rowMax, col));
        }

        /// <summary>Returns enumeration, separated by commas of the addresses of cells of a column</summary>
        /// <param name="col">Column number.</param>
        /// <param name="rows">Array of row numbers.</param>
        /// <returns>Returns a string such as 'A1,A5'.</returns>
        protected static string GetRowCellsEnum(int col, int[] rows)
        {
            // rows must hold at least one element, otherwise rows[0] throws.
            StringBuilder sb = new StringBuilder(GetA1Cell(rows[0], col));
            for (int i = 1; i < rows.Count(); i++)
            {
                sb.Append(",");
                sb.Append(GetA1Cell(rows[i], col));
            }
            return sb.ToString();
        }

        /// <summary>Returns formula to calculate a SUM of a set of aggregated values</summary>
        /// <param name="v">Cell value structure, with at least either a "c" field, with this sort of format: "c" : 2 or "c" : [ 2, 3 ], or a "r" field, with these sorts of format: "r" : 2 or "r" : [ 2, 3 ]</param>
        /// <param name="row">Cell row number (starting at 1, from top).</param>
        /// <param name="col">Cell column number (starting at 1, from left).</param>
        /// <returns>Returns a string containing a valid Excel formula.</returns>
        protected static string BuildSumFormula(JObject v, int row, int col)
        {
            string range = string.Empty;
            if (v["c"] != null)
            {
                JToken ct = v["c"];
                if (ct.Type == JTokenType.Object)
                {
                    // The client sends 0-based indexes, which become 1-based cells. On row 4,
                    // {"min":0,"max":2} gives SUM(A4:C4) and [0,2] gives SUM(A4,C4).
                    range = GetColumnRange(row, (int)ct["min"] + 1, (int)ct["max"] + 1);
                }
                else if (ct.Type == JTokenType.Array)
                {
                    range = GetColumnCellsEnum(row, ct.Select(i => (int)i + 1).ToArray());
                }
            }
            else if (v["r"] != null)
            {
                JToken rt = v["r"];
                if (rt.Type == JTokenType.Object)
                {
                    range = GetRowRange(col, (int)rt["min"] + 1, (int)rt["max"] + 1);
                }
                else if (rt.Type == JTokenType.Array)
                {
                    range = GetRowCellsEnum(col, rt.Select(i => (int)i + 1).ToArray());

                }
            }
            // If "c" or "r" is missing or has another token type, the result is "SUM()".
            return string.Format("SUM({0})", range);
        }

        /// <summary>Returns formula to calculate a PERCENT VARIATION of a set of aggregated values</summary>
        /// <param name="v">Cell value structure, with at least either a "c" field, with this sort of format: "c" : [ 2, 3 ], or a "r" field, with this sort of format: "r" : [ 2, 3 ]</param>
        /// <param name="row">Cell row number (starting at 1, from top).</param>
        /// <param name="col">Cell column number (starting at 1, from left).</param>
        /// <returns>Returns a string containing a valid Excel formula.</returns>
        protected static string BuildPercentFormula(JObject v, int row, int col)
        {
            string ref1 = string.Empty;
            // If the referential (usually aggregated value, to be re-calculated thanks to uttermost PIVOT TABLE formulas - whenever spreadsheet opening) = 0, and we are trying to calculate a percentage value, set the value as blank, not to obtain #DIV/0!
            const string percentFormula = "IF(OR({1}=0,{0}=0,{0}=\"\",{1}=\"\"),\"\",({1}-{0})/{0})";
            if (v["c"] != null)
            {
                JToken ia = v["c"];
                // The first index is the base and the second the compared value. On row 2, [2,3]
                // gives (D2-C2)/C2, or a blank when either cell is 0 or empty.
                ref1 = string.Format(percentFormula, GetA1Cell(row, (int)ia[0] + 1), GetA1Cell(row, (int)ia[1] + 1));
            }
            else if (v["r"] != null)
            {
                JToken ia = v["r"];
                ref1 = string.Format(percentFormula, GetA1Cell((int)ia[0] + 1, col), GetA1Cell((int)ia[1] + 1, col));
            }
            // Returns an empty string when neither "c" nor "r" is present.
            return ref1;
        }

        /// <summary>Returns formula to calculate a DIFFERENCE between a set of aggregated values</summary>
        /// <param name="v">Cell value structure, with at least either a "c" field, with this sort of format: "c" : [ 2, 3 ], or a "r" field, with this sort of format: "r" : [ 2, 3 ]</param>
        /// <param name="row">Cell row number (starting at 1, from top).</param>
        /// <param name="col">Cell column number (starting at 1, from left).</param>
        /// <returns>Returns a string containing a valid Excel formula.</returns>
        protected static string BuildDiffFormula(JObject v, int row, int col)
        {
            string ref1 = string.Empty;
            // If either referential (usually aggregated values, to be re-calculated thanks to uttermost PIVOT TABLE formulas - whenever spreadsheet opening) is empty, or zero both cause a 0 difference, which need to not store any calculated value, so that the IF formula computes nothing after spreadsheet or page refresh 
            const string percentFormula = "IF(IF({1}=\"\",0,{1})-IF({0}=\"\",0,{0})=0,\"\",IF({1}=\"\",0,{1})-IF({0}=\"\",0,{0}))";
            if (v["c"] != null)
            {
                JToken ia = v["c"];
                // On row 2, [2,3] gives D2-C2, with empty cells counted as 0, and a blank instead
                // of 0.
                ref1 = string.Format(percentFormula, GetA1Cell(row, (int)ia[0] + 1), GetA1Cell(row, (int)ia[1] + 1));
            }
            else if (v["r"] != null)
            {
                JToken ia = v["r"];
                ref1 = string.Format(percentFormula, GetA1Cell((int)ia[0] + 1, col), GetA1Cell((int)ia[1] + 1, col));
            }
            return ref1;
        }

        /// <summary>Export Pivot Table to an Excel formatted file Pivot Table.</summary>
        /// <param name="filepath">A valid path to a XLSX file.</param>
        public void ExportToExcel(string filepath)
        {
            long hXLSX = 0;
            long result;

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                // The template is copied over any existing file at this path.
                File.Copy(modelXLSXPath, filepath, true);

                // Load XLSX archive file
                hXLSX = LoadXLSXFile(filepath, Resources.Resources.DefaultSheetName);
                if (hXLSX == 0)
                    throw new Exception("Cannot create/load XLSX file");

                // import styles
                string[] styleIds = new string[styleArray.Count];
                // styleIds is indexed by position in "styles". A cell's "s" value must be a valid
                // index in it.
                int styleIdIdx = 0;

                foreach (JToken style in styleArray)
                {
                    string color = null;
                    if (style["co"] != null)
                    {
                        color = RGBA2ARGB((string)style["co"]);
                    }

                    string background = null;
                    if (style["bg"] != null)
                    {
                        background = RGBA2ARGB((string)style["bg"]);
                    }

                    bool bold = false;
                    if (style["fw"] != null && (string)style["fw"] == "bold")
                    {
                        bold = true;
                    }

                    string align = "left";
                    if (style["ha"] != null)
                    {
                        align = (string)style["ha"];
                    }

                    string pattern = null;
                    if (style["p"] != null)
                    {
                        pattern = (string)style["p"];
                    }

                    long XFId = GetStyleXFId(hXLSX, background, color, align, "center", bold, pattern, true);
                    if (XFId < 0)
                    {
                        throw new Exception(string.Format("Cannot create styles)"));
                    }

                    string xfStyleId = XFId.ToString();
                    styleIds[styleIdIdx++] = xfStyleId;
                }

                // fill the XLSX archive file with default styles
                long XFIdDefault = GetStyleXFId(hXLSX, null, null, "left", "center", false, null, true);
                if (XFIdDefault < 0)
                {
                    throw new Exception(string.Format("Cannot create styles)"));
                }

                string styleIdDefault = XFIdDefault.ToString();

                // compute columns size, taking into account cell lengths
                int colCount = 0;
                // The column count comes only from the first row. Its "cs" values add up to the
                // full width.
                foreach (JToken tr in (JArray)rowArray.First)
                {
                    if (tr["cs"] != null)
                    {
                        colCount += (int)tr["cs"];
                    }
                    else
                    {
                        colCount++;
                    }
                }

                // counter for merged cells, there must be as many counter as column number, because merged cells can last across several rows
                // if value is 1, then cell is not merged
                int[] ptMergeRowCounter = Enumerable.Repeat(1, colCount).ToArray();

                // iterators for columns and rows whenever a cell is merged
                int rowIt = 1;
                int colIt = 1;
                int colIt2;
                int rowspan;
                int colspan;
                int jj;

                int styleIdIndex = 0;
                string styleId = "";

                foreach (JArray tr in rowArray)
                {
                    foreach (JToken cell in tr)
                    {
                        // Excel cruelly lacks of a rowspan and colspan attribute... During a row processing, careful with any cell having a rowspan. Empty cells must be added in the excel file
                        while (colIt <= colCount && ptMergeRowCounter[colIt - 1] > 1)
                        {
                            if (SetCellStrValue(hXLSX, rowIt, colIt, string.Empty, styleIdDefault) > 0)
                            {
                                throw new Exception(string.Format("Error when setting cell value at row {0}, col {1}", rowIt, colIt));
                            }
                            colIt++;
                        }
                        styleIdIndex = (int)cell["s"];
                        styleId = styleIds[styleIdIndex];

                        // compute cell content
                        long retCode = 0;
                        if (cell["v"] == null || cell["v"].Type == JTokenType.Null)
                        {
                            retCode = SetCellStrValue(hXLSX, rowIt, colIt, string.Empty, styleId);
                        }
                        else if (cell["v"].Type == JTokenType.String)
                        {
                            retCode = SetCellStrValue(hXLSX, rowIt, colIt, (string)cell["v"], styleId);
                        }
                        else if (cell["v"].Type == JTokenType.Float || cell["v"].Type == JTokenType.Integer)
                        {
                            retCode = SetCellNumValue(hXLSX, rowIt, colIt, (double)cell["v"], styleId);
                        }
                        else if (cell["v"].Type == JTokenType.Object && cell["v"]["f"] != null)
                        {
                            string formula = string.Empty;
                            string op = (string)cell["v"]["f"];
                            switch (op)
                            {
                                case "sum":
                                    formula = DWXPTExport.BuildSumFormula((JObject)cell["v"], rowIt, colIt);
                                    break;
                                case "percent":
                                    formula = DWXPTExport.BuildPercentFormula((JObject)cell["v"], rowIt, colIt);
                                    break;
                                case "diff":
                                    formula = DWXPTExport.BuildDiffFormula((JObject)cell["v"], rowIt, colIt);
                                    break;
                                default:
                                    // It's a mistake, but we won't stop
                                    break;
                            }
                            // An unknown operator writes an empty formula instead of stopping the
                            // export.
                            retCode = SetCellFormula(hXLSX, rowIt, colIt, formula, styleId);
                        }

                        if (retCode > 0)
                        {
                            throw new Exception(string.Format("Error when setting cell value at row {0}, col {1}", rowIt, colIt));
                        }
                        // merge attributes
                        // default situation : colspan = rowspan = 1;
                        rowspan = 1;
                        if (cell["cs"] != null)
                        {
                            // Here rowspan holds the horizontal extent read from "cs", and colspan
                            // holds the vertical extent read from "rs". The merge and filler code
                            // below uses them with those meanings.
                            rowspan = (int)cell["cs"];
                        }

                        colspan = 1;
                        if (cell["rs"] != null)
                        {
                            colspan = (int)cell["rs"];
                        }

                        // store current colspan in ptMergeRowCounter
                        for (colIt2 = colIt; colIt2 < colIt + rowspan; colIt2++)
                        {
                            // The covered columns are marked for the next "rs"-1 rows. With rs=3
                            // the counter becomes 4, and after this row's decrement it stays above
                            // 1 for two more rows.
                            ptMergeRowCounter[colIt2 - 1] += colspan;
                        }

                        // merged cells are defined by from row,col to row,col : Top, left,  Bottom, and right...
                        if (colspan > 1 || rowspan > 1)
                        {
                            // Arguments are top, left, bottom, right: rows rowIt..rowIt+rs-1 and
                            // columns colIt..colIt+cs-1.
                            MergeCells(hXLSX, rowIt, colIt, rowIt + colspan - 1, colIt + rowspan - 1);
                        }
                        // inject empty cells in the same row, in the excel file, if rowspan > 1 (Excel lack of colspan then)
                        for (jj = colIt + 1; jj < colIt + rowspan; jj++)
                        {
                            if (SetCellStrValue(hXLSX, rowIt, jj, string.Empty, styleIdDefault) > 0)
                            {
                                throw new Exception(string.Format("Error when setting cell value at row {0}, col {1}", rowIt, jj));
                            }
                        }
                        // go to next cell value
                        colIt += rowspan;

                    }
                    // go to beginning of next row in source row array
                    while (colIt <= colCount)
                    {
                        // Excel lacks of a rowspan and colspan attribute... During a row processing, careful with any cell having a rowspan. Empty cells must be added in the excel file
                        if (SetCellStrValue(hXLSX, rowIt, colIt++, string.Empty, styleIdDefault) > 0)
                        {
                            throw new Exception(string.Format("Error when setting cell value at row {0}, col {1}", rowIt, colIt));
                        }
                    }
                    
                    // decrement colcount counters
                    for (int jjj = 0; jjj < colCount; jjj++)
                    {
                        // Runs once per source row, which releases one row of every span.
                        ptMergeRowCounter[jjj]--;
                    }
                    // go to beginning of next row
                    colIt = 1;
                    // go to next Excel row
                    rowIt++;
                }

                // save XLSX archive file
                long closeRes = hXLSX > 0 ? CloseXLSXArchive(hXLSX) : 0;
                hXLSX = 0;
                if (closeRes > 0)
                    throw new Exception("Error when saving XLSX file");
            }
            catch (Exception ex)
            {
                // The handle, if still open, is closed before the exception is rethrown, so the native file is not
                // left open. The partial file stays on disk.
                if (hXLSX > 0)
                    CloseXLSXArchive(hXLSX);
                throw new Exception(string.Format("An error occured when generating XLSX File - {0}", ex.Message));
            }
        }
    }
}
