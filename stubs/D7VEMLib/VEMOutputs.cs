// Stand-in for the output formats of the engine's export service (D7VEMLib): a query's run is written
// with the product's own writers, 018 (XML data, Google DataTable JSON, pivot JSON) and 100 (.xlsx).
// Format names: "XML Data", "XML Big Data", "DataTable JSON", "Pivot JSON", "XLSX", and "HTML" (a plain
// table of the rows, where the renderer makes its page). Atom and the engine's other formats come from its
// renderer and are refused.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using DDIXLib;
using DocumentFormat.OpenXml.Packaging;
using d7vnrtEXLib;
using ZalviRo.Microsoft.DocumentFormat.OpenXml;
using ZalviRo.RENRINO.Output.Json.GoogleDataTable;
using ZalviRo.RENRINO.Output.Json.PivotDataTable;
using ZalviRo.RENRINO.Output.Xml.XmlData;
using Ex = DocumentFormat.OpenXml.Spreadsheet;

namespace D7VEMLib
{
    public static class VEMOutputs
    {
        public static string GetExtension(string outputFormatName)
        {
            switch (outputFormatName)
            {
                case "XML Data":
                case "XML Big Data":
                    return ".xml";
                case "DataTable JSON":
                case "Pivot JSON":
                    return ".json";
                case "XLSX":
                    return ".xlsx";
                case "HTML":
                    return ".htm";
                default:
                    throw new NotSupportedException("D7VEM: the output format [" + outputFormatName + "] comes from the engine's renderer, which the stand-in does not have.");
            }
        }

        /// <summary>Runs the query and writes its columns and rows to path in the format.</summary>
        public static void Write(string outputFormatName, IZalviRoPrjItemQueryBase query, string path)
        {
            GetExtension(outputFormatName);
            IZalviRoData data = query.Data.Data;
            ZalviRoColumnsXO columns = data.Columns;
            var names = new string[columns.Count];
            var types = new DDI_DataTypes[columns.Count];
            var lengths = new int[columns.Count];
            var decimals = new int[columns.Count];
            for (int i = 0; i < names.Length; i++)
            {
                ZalviRoColumnXO column = columns[i];
                names[i] = column.Heading;
                types[i] = ToDdiType(column.Type);
                lengths[i] = column.Length;
                decimals[i] = column.Decimal;
            }
            if (outputFormatName == "HTML")
            {
                WriteHtml(path, names, types, data);
                return;
            }
            if (outputFormatName == "XLSX")
            {
                WriteXlsx(path, names, types, data);
                return;
            }
            IComXmlDataWriter xml = null;
            IComGoogleDataTableWriter dataTable = null;
            IComPivotDataTableWriter pivot = null;
            IComXmlDataField[] fields;
            if (outputFormatName == "DataTable JSON")
                fields = (dataTable = new GoogleDataTableWriter()).CreateFields(names.Length);
            else if (outputFormatName == "Pivot JSON")
                fields = (pivot = new PivotDataTableWriter()).CreateFields(names.Length);
            else
                fields = (xml = new XmlDataWriter()).CreateFields(names.Length);
            for (int i = 0; i < names.Length; i++)
                fields[i].Set(names[i], (int)types[i], lengths[i], decimals[i]);
            IDisposable writer = (IDisposable)xml ?? (IDisposable)dataTable ?? pivot;
            using (writer)
            {
                xml?.BeginWrite(path, fields);
                dataTable?.BeginWrite(path, fields);
                pivot?.BeginWrite(path, fields);
                foreach (object[] values in Rows(data))
                {
                    IComXmlVeltaTix[] row = xml?.CreateRow() ?? dataTable?.CreateRow() ?? pivot.CreateRow();
                    for (int i = 0; i < row.Length; i++)
                        row[i].Set(ToDdiText(values[i], types[i]), null);
                    xml?.Write(row);
                    dataTable?.Write(row);
                    pivot?.Write(row);
                }
                xml?.Close();
                dataTable?.Close();
                pivot?.Close();
            }
        }

        /// <summary>A page holding one table: the headings, then one line a row.</summary>
        private static void WriteHtml(string path, string[] names, DDI_DataTypes[] types, IZalviRoData data)
        {
            using (var w = new StreamWriter(path, false, new System.Text.UTF8Encoding(false)))
            {
                w.Write("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\" /></head><body><table>\n<tr>");
                foreach (string name in names)
                    w.Write("<th>" + System.Net.WebUtility.HtmlEncode(name) + "</th>");
                w.Write("</tr>\n");
                foreach (object[] values in Rows(data))
                {
                    w.Write("<tr>");
                    for (int i = 0; i < values.Length; i++)
                        w.Write("<td>" + System.Net.WebUtility.HtmlEncode(values[i] is DateTime ? ToDdiText(values[i], types[i]) : Convert.ToString(values[i], CultureInfo.InvariantCulture)) + "</td>");
                    w.Write("</tr>\n");
                }
                w.Write("</table></body></html>\n");
            }
        }

        /// <summary>A sheet "Data" of a new workbook: the headings, then one line a row.</summary>
        private static void WriteXlsx(string path, string[] names, DDI_DataTypes[] types, IZalviRoData data)
        {
            string template = path + ".template.xlsx";
            CreateTemplate(template);
            try
            {
                ISAXExcelTabularDataWriter writer = new SAXExcelTabularDataWriterProvider().CreateNew(path, "Data", template, CreateWriterFlags.DisableAutomaticGCCollect);
                try
                {
                    writer.PrepareToWrite(0, 0, types, null);
                    writer.WriteEx(names, null, null);
                    foreach (object[] values in Rows(data))
                        writer.Write(values);
                }
                finally
                {
                    writer.Close();
                }
            }
            finally
            {
                File.Delete(template);
            }
        }

        /// <summary>The engine's blank workbook: one empty Sheet1, formulas recalculated on load.</summary>
        private static void CreateTemplate(string path)
        {
            using (SpreadsheetDocument document = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = document.AddWorkbookPart();
                WorksheetPart sheetPart = workbookPart.AddNewPart<WorksheetPart>();
                sheetPart.Worksheet = new Ex.Worksheet(new Ex.SheetData());
                workbookPart.Workbook = new Ex.Workbook(
                    new Ex.Sheets(new Ex.Sheet { Id = workbookPart.GetIdOfPart(sheetPart), SheetId = 1, Name = "Sheet1" }),
                    new Ex.CalculationProperties());
            }
        }

        /// <summary>The query's rows, batch after batch, until an empty batch.</summary>
        private static IEnumerable Rows(IZalviRoData data)
        {
            for (IEnumerable batch = (IEnumerable)data.FirstRows(); ; batch = (IEnumerable)data.NextRows())
            {
                bool any = false;
                foreach (object row in batch)
                {
                    any = true;
                    yield return row;
                }
                if (!any)
                    yield break;
            }
        }

        internal static DDI_DataTypes ToDdiType(tagZalviRoDataType type)
        {
            switch (type)
            {
                case tagZalviRoDataType.d7tString: return DDI_DataTypes.TYP_VARCHAR;
                case tagZalviRoDataType.d7tLong: return DDI_DataTypes.TYP_INTEGER;
                case tagZalviRoDataType.d7tDouble: return DDI_DataTypes.TYP_FLOAT;
                case tagZalviRoDataType.d7tDate: return DDI_DataTypes.TYP_DATE;
                case tagZalviRoDataType.d7tTime: return DDI_DataTypes.TYP_TIME;
                case tagZalviRoDataType.d7tTimeStamp: return DDI_DataTypes.TYP_TIMESTAMP;
                default: return DDI_DataTypes.TYP_UNKNOWN;
            }
        }

        /// <summary>A value in DDI serialization: {d '...'}, {t '...'}, {ts '...'} and invariant numbers.</summary>
        internal static string ToDdiText(object value, DDI_DataTypes type)
        {
            if (value == null)
                return null;
            if (value is DateTime date)
            {
                switch (type)
                {
                    case DDI_DataTypes.TYP_DATE: return "{d '" + date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'}";
                    case DDI_DataTypes.TYP_TIME: return "{t '" + date.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + "'}";
                    default: return "{ts '" + date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'}";
                }
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
