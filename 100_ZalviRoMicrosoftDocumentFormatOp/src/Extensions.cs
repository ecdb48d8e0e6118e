namespace ZalviRo.Microsoft.DocumentFormat.OpenXml
{
    using global::DocumentFormat.OpenXml.Packaging;
    using global::DocumentFormat.OpenXml.Spreadsheet;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Uses the OpenXML library.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Searches the worbook for the specified <paramref name="sheetName"/>.
        /// </summary>
        public static Sheet GetSheetFromSheetName(this WorkbookPart workbookPart, string sheetName)
        {
            // Names are compared after lower-casing with the current culture, so "Data" and "DATA"
            // find the same sheet; a null sheetName throws here.
            string sheetNameLow = sheetName.ToLower();

            // Returns null when no sheet matches, and only the first of several equal names is
            // returned.
            return
                workbookPart.Workbook.Descendants<Sheet>()
                .Where(data => data.Name.ToString().ToLower() == sheetNameLow)
                .FirstOrDefault();
        }

        /// <summary>
        /// Searches for the worksheet with the specified id.
        /// </summary>
        public static WorksheetPart GetWorkSheetPartFromSheetId(this WorkbookPart workbookPart, string id)
        {
            // First() throws when no part has the given relationship id; a part that is not a
            // worksheet yields null instead.
            return workbookPart.Parts
                .Where(data => data.RelationshipId == id)
                .Select(data => data.OpenXmlPart)
                .First() as WorksheetPart;
        }

        /// <summary>
        /// Creates a dictionary that relates the NumberFormatId with the FormatCode.
        /// </summary>
        public static Dictionary<uint, string> GetMapNumberFormatIdToFormatCode(
            this global::DocumentFormat.OpenXml.Spreadsheet.Stylesheet stylesheetPart)
        {
            Dictionary<uint, string> map = new Dictionary<uint, string>();

            foreach (global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormats numberingFormats in
                stylesheetPart.ChildElements.OfType<global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormats>())
            {
                foreach (global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormat numberingFormat in
                    numberingFormats.ChildElements.OfType<global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormat>())
                {
                    // Add throws on a duplicate NumberFormatId, so a stylesheet listing the same
                    // id twice makes this map fail.
                    map.Add(numberingFormat.NumberFormatId.Value, numberingFormat.FormatCode);
                }
            }

            return map;
        }

        /// <summary>
        /// Numbering format ids ranges from 0 to 164.
        /// This function returns the next number, starting at 165, that is available.
        /// </summary>
        public static uint GetNextCustomFormatIdAvailable(this global::DocumentFormat.OpenXml.Spreadsheet.Stylesheet stylesheetPart)
        {
            Dictionary<uint, string> map = stylesheetPart.GetMapNumberFormatIdToFormatCode();

            // Ids below 165 are left to the built-in formats, so custom ids always start here. If
            // 165 and 166 are taken, 167 is returned.
            uint available = 165;

            while (map.ContainsKey(available))
            {
                ++available;
            }

            return available;
        }

        /// <summary>
        /// Gets the <see cref="global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormats"/> from the
        /// specified <paramref name="stylesheetPart"/>. If it doesn't exists
        /// then the <see cref="global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormats"/> is created.
        /// </summary>
        public static global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormats GetOrCreateNumberingFormats(
            this global::DocumentFormat.OpenXml.Spreadsheet.Stylesheet stylesheetPart)
        {
            global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormats numberFormats = stylesheetPart.NumberingFormats;
            if (numberFormats == null)
            {
                // Count starts at zero and is kept in step by hand each time a format is appended.
                numberFormats = new global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormats() { Count = 0 };

                // The new element goes in as the first child of the stylesheet, ahead of any
                // existing element, and is appended only when the stylesheet is empty.
                global::DocumentFormat.OpenXml.OpenXmlElement refChild = stylesheetPart.GetFirstChild<global::DocumentFormat.OpenXml.OpenXmlElement>();
                if (refChild == null)
                {
                    stylesheetPart.Append(numberFormats);
                }
                else
                {
                    stylesheetPart.InsertBefore(numberFormats, refChild);
                }
            }

            return numberFormats;
        }

        /// <summary>
        /// Gets the index of the <see cref="global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormat"/> from the
        /// specified <paramref name="stylesheetPart"/>. If it doesn't exists
        /// then the <see cref="global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormat"/> is created.
        /// </summary>
        public static global::DocumentFormat.OpenXml.UInt32Value GetOrCreateNumberingFormat(
            this global::DocumentFormat.OpenXml.Spreadsheet.Stylesheet stylesheetPart,
            string format)
        {
            global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormats numberFormats = stylesheetPart.GetOrCreateNumberingFormats();

            // Format codes are matched exactly, case included, so "0.00" and "0.0#" get separate
            // ids.
            var match = numberFormats.Descendants<global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormat>()
                .Where(data => data.FormatCode == format)
                .Select(data => new { data.NumberFormatId })
                .FirstOrDefault();

            if (match != null)
            {
                // An existing format code still returns a cell format index, not the number format
                // id, because cell values point at cell formats.
                return stylesheetPart.AddCellFormat((uint)match.NumberFormatId);
            }

            // ID not found, create a new custom format starting at the ID 165
            uint numberFormatId = stylesheetPart.GetNextCustomFormatIdAvailable();

            global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormat element = new global::DocumentFormat.OpenXml.Spreadsheet.NumberingFormat()
            {
                NumberFormatId = numberFormatId,
                FormatCode = format
            };

            numberFormats.Append(element);
            // Count must grow with the appended element, or the written count disagrees with the
            // children.
            numberFormats.Count++;

            return stylesheetPart.AddCellFormat(numberFormatId);
        }

        /// <summary>
        /// Adds a <see cref="global::DocumentFormat.OpenXml.Spreadsheet.CellFormat"/> using the specified
        /// <paramref name="numberFormatId"/>. The index of the element is returned.
        /// </summary>
        public static uint AddCellFormat(
            this global::DocumentFormat.OpenXml.Spreadsheet.Stylesheet stylesheetPart,
            uint numberFormatId)
        {
            global::DocumentFormat.OpenXml.Spreadsheet.CellFormats cellFormats = stylesheetPart.GetOrCreateCellFormats();

            // The index is the zero-based position of the first cell format that uses this number
            // format; any later duplicates are never returned.
            uint index = 0;
            foreach (global::DocumentFormat.OpenXml.Spreadsheet.CellFormat cellFormat in cellFormats)
            {
                if (cellFormat.NumberFormatId == numberFormatId)
                {
                    return index;
                }
                ++index;
            }

            // format not found
            global::DocumentFormat.OpenXml.Spreadsheet.CellFormat newCellFormat = new global::DocumentFormat.OpenXml.Spreadsheet.CellFormat()
            {
                NumberFormatId = numberFormatId,
                FontId = 0U,
                FillId = 0U,
                BorderId = 0U,
                FormatId = 0U,
                ApplyNumberFormat = true
            };
            cellFormats.Append(newCellFormat);
            // Taken before Count is incremented, so the old count is the position of the element
            // just appended; with 3 formats already present the new one gets index 3.
            index = (uint)cellFormats.Count;
            cellFormats.Count++;

            return index;
        }

        /// <summary>
        /// Gets the <see cref="global::DocumentFormat.OpenXml.Spreadsheet.CellFormats"/> from the
        /// specified <paramref name="stylesheetPart"/>. If it doesn't exists
        /// then the <see cref="global::DocumentFormat.OpenXml.Spreadsheet.CellFormats"/> is created.
        /// </summary>
        public static global::DocumentFormat.OpenXml.Spreadsheet.CellFormats GetOrCreateCellFormats(
            this global::DocumentFormat.OpenXml.Spreadsheet.Stylesheet stylesheetPart)
        {
            global::DocumentFormat.OpenXml.Spreadsheet.CellFormats cellFormats = stylesheetPart.CellFormats;
            if (cellFormats == null)
            {
                cellFormats = new global::DocumentFormat.OpenXml.Spreadsheet.CellFormats() { Count = 0 };
                // Appended at the end of the stylesheet, unlike numbering formats, which are
                // inserted first.
                stylesheetPart.Append(cellFormats);
            }

            return cellFormats;
        }

        /// <summary>
        /// Gets the <see cref="global::DocumentFormat.OpenXml.Spreadsheet.Stylesheet"/> from the
        /// <see cref="global::DocumentFormat.OpenXml.Packaging.WorkbookPart"/>. If it doesn't exists
        /// then the <see cref="global::DocumentFormat.OpenXml.Spreadsheet.Stylesheet"/> is created.
        /// </summary>
        public static global::DocumentFormat.OpenXml.Spreadsheet.Stylesheet GetOrCreateStyleSheet(
            this WorkbookPart workbookPart)
        {
            WorkbookStylesPart workbookStylesPart = workbookPart.WorkbookStylesPart;
            if (workbookStylesPart == null)
            {
                workbookStylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
            }

            Stylesheet stylesheet = workbookStylesPart.Stylesheet;
            if (stylesheet != null)
            {
                return stylesheet;
            }

            // Starts from a minimal stylesheet with the default font, fills, border and cell
            // format at index 0, so the later helpers create numbering formats and further cell
            // formats as needed.
            workbookStylesPart.Stylesheet = new Stylesheet(
                new Fonts(new Font()) { Count = 1U },
                new Fills(
                    new Fill(new PatternFill() { PatternType = PatternValues.None }),
                    new Fill(new PatternFill() { PatternType = PatternValues.Gray125 })) { Count = 2U },
                new Borders(new Border()) { Count = 1U },
                new CellStyleFormats(new CellFormat() { NumberFormatId = 0U, FontId = 0U, FillId = 0U, BorderId = 0U }) { Count = 1U },
                new CellFormats(new CellFormat() { NumberFormatId = 0U, FontId = 0U, FillId = 0U, BorderId = 0U, FormatId = 0U }) { Count = 1U });

            return workbookStylesPart.Stylesheet;
        }

        /// <summary>
        /// Updates the value of the <see cref="Text"/> property of the <see cref="CellValue"/> to match the
        /// specified <paramref name="doubleValue"/>.
        /// </summary>
        public static void SetValue(this CellValue cell, double? doubleValue)
        {
            // If the provided value is null then 
            // force the Text property to be null by assigning a null value (not the default value '') to the property Text.
            // By looking at the implementation of the method 'CellValue.InnerText' it is possible to see that 
            // if the value assigned to 'CellValue.Text' is '' then the OpenXmlElement.MarkDirty() method is being called. 
            // In order to ensure that the cell is 'unmarked' from being dirty the Text property is set to null as in the default
            // constructor implementation of a CellValue instance.
            if (doubleValue == null)
            {
                // A null value leaves the cell with no text at all rather than an empty string.
                cell.Text = null;
                return;
            }

            // The invariant culture keeps the decimal separator a dot whatever the thread culture,
            // e.g. 1.5 is written as "1.5" and never "1,5".
            string text = doubleValue.Value.ToString(CultureInfo.InvariantCulture);
            cell.Text = text;
        }
    }
}
