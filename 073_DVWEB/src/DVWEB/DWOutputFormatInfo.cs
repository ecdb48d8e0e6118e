/*
 * Works out which output formats a menu item may run in, and which one is selected. Parse builds
 * the list of fixed formats (preview, PDF, HTML, OWC cube, Excel pivot table, Roambi) from the
 * item's flags and the parse options, and gathers the item's configured format names as "others".
 * It then matches the requested format against what the item allows and falls back to a default.
 * The public constructor rebuilds the same state from lists produced earlier, keeping the
 * requested format only if it is offered. FormatKeyword turns the selection back into a string
 * Parse accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DVBLL;

namespace DVWEB
{    
    /// <summary>
    /// One entry of the format choice list: the format kind and its display label.
    /// </summary>
    public class DWOutputItem
    {
        public DWOutputFormat Format { get; set; }
        public string Label { get; set; }

        public DWOutputItem()
        {
            this.Format = DWOutputFormat.None;
            this.Label = null;
        }

        /// <summary>
        /// The DWOutputFormatInfo constructor uses this so that its list holds its own items rather
        /// than the caller's.
        /// </summary>
        public DWOutputItem(DWOutputItem item)
        {
            this.Format = item.Format;
            this.Label = item.Label;
        }
    }

    public class DWOutputFormatInfo
    {
        public IEnumerable<DWOutputItem> AvailableFormats
        {
            get { return _available; }
        }
        public IEnumerable<string> OtherFormats
        {
            get { return _others; }
        }
        public DWOutputFormat Format { get; private set; }
        public string FormatName { get; private set; }
        public string FormatOptions { get; private set; }

        /// <summary>
        /// Returns the string that Parse's switch recognises for each format, so a selection can be
        /// written out and parsed back. Others yields the configured name, and None yields null.
        /// </summary>
        public string FormatKeyword
        {
            get
            {
                switch (Format)
                {
                    case DWOutputFormat.PDF:            return "PDF";
                    case DWOutputFormat.HTML:           return "HTML";
                    case DWOutputFormat.ExcelPT:        return "CUBXLSM";
                    case DWOutputFormat.ExcelRoambi:    return "ROAMBI";
                    case DWOutputFormat.Preview:        return DVOutputFormatInfo.Preview;
                    case DWOutputFormat.Others:         return FormatName;
                }

                return null;
            }
        }

        /// <summary>
        /// _available keeps insertion order, which matters because InitializeDefaultFormat takes
        /// its first entry as the default.
        /// </summary>
        List<DWOutputItem> _available = new List<DWOutputItem>();
        List<string> _others = new List<string>();

        /// <summary>
        /// Only Parse calls this, and it fills the lists and the format afterwards.
        /// </summary>
        private DWOutputFormatInfo()
        {
            this.Format = DWOutputFormat.None;
            this.FormatName = null;
			this.FormatOptions = null;
        }

        /// <summary>
        /// Excel pivot table and Roambi count as Excel. A configured format counts when its name
        /// maps in BaseConfigFormats to the XLS or XLSX extension.
        /// </summary>
        public bool IsExcelFormat(DVMenuExeItem dvMenuExeItem)
        {
            string formatExtension = null;

            if (DWOutputFormat.Others == this.Format)
                dvMenuExeItem.BaseConfigFormats.TryGetValue(this.FormatName, out formatExtension);

            return DWOutputFormat.ExcelPT == this.Format || DWOutputFormat.ExcelRoambi == this.Format || DVOutputFormatInfo.ExcelXLS == formatExtension || DVOutputFormatInfo.ExcelXLSX == formatExtension;
        }

        /// <summary>
        /// Only configured formats can be database outputs, judged by the extension their name maps
        /// to.
        /// </summary>
        public bool IsDatabaseFormat(DVMenuExeItem dvMenuExeItem)
        {
            if (DWOutputFormat.Others == this.Format)
            {
                string formatExtension = null;
                dvMenuExeItem.BaseConfigFormats.TryGetValue(this.FormatName, out formatExtension);

                return DVOutputFormatInfo.Database == formatExtension;
            }

            return false;
        }

        /// <summary>
        /// Unlike the checks above, this compares the configured format name itself, not its mapped
        /// extension.
        /// </summary>
        public bool IsTabularDataCacheUpdateFormat()
        {
            if (DWOutputFormat.Others == this.Format && DVOutputFormatInfo.TabularDataCacheUpdate == FormatName)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The requested format is kept only if some available item has it, and a requested Others
        /// only if formatLabel is among otherFormats. Otherwise Format drops to None and
        /// InitializeDefaultFormat picks the first available item. For example, Others with a label
        /// "X" that is absent from otherFormats ends up as the first available item's format.
        /// </summary>
        public DWOutputFormatInfo(DWOutputFormat format, string formatLabel, string formatOptions,
                                  IEnumerable<DWOutputItem> availableFormats, IEnumerable<string> otherFormats)
        {
            this.Format = DWOutputFormat.None;
            this.FormatName = null;
			this.FormatOptions = formatOptions;
			
            foreach (var item in availableFormats)
            {
                if (item.Format == format)
                    this.Format = format;
                _available.Add(new DWOutputItem(item));
            }

            foreach (var other in otherFormats)
            {
                if (DWOutputFormat.Others == this.Format && formatLabel == other)
                    this.FormatName = formatLabel;
                _others.Add(other);
            }
			
			if (DWOutputFormat.Others == this.Format && this.FormatName == null)
				this.Format = DWOutputFormat.None;
			InitializeDefaultFormat();
        }

        /// <summary>
        /// When nothing is selected, this picks the first available item, and if that item is
        /// Others, the first configured name becomes FormatName. Parse only adds the Others item
        /// when _others has entries. An empty available list leaves the format as None.
        /// </summary>
        private void InitializeDefaultFormat()
		{
			if (DWOutputFormat.None == Format && _available.Count() > 0)
			{
				this.Format = _available.First().Format;
                if (DWOutputFormat.Others == Format)
                    this.FormatName = _others.First();
			}
		}
        
        public static DWOutputFormatInfo Parse(string format, string options, DVMenuExeItem dvMenuExeItem, DWOutputFormatParseOptions parseOptions)
        {
            var formatInfo = new DWOutputFormatInfo();

            // Preview needs all three conditions: a query item, the IncludePreview option, and
            // Preview among the item's formats.
            var isPreviewEnabled = (dvMenuExeItem is DVMenuQueryItem)
                                && (parseOptions & DWOutputFormatParseOptions.IncludePreview) == DWOutputFormatParseOptions.IncludePreview
                                && dvMenuExeItem.Formats.Any(s => s == DVOutputFormatInfo.Preview);
            var IncludeDatabaseOutputs = (parseOptions & DWOutputFormatParseOptions.IncludeDatabaseOutputs) == DWOutputFormatParseOptions.IncludeDatabaseOutputs;
            var isOWCCubeEnabled = (parseOptions & DWOutputFormatParseOptions.OWCCubeEnabled) == DWOutputFormatParseOptions.OWCCubeEnabled;
            var isCubeReport = dvMenuExeItem is DVMenuCubeItem || dvMenuExeItem is DVMenuCubeOlapItem;

            // add the output items

            if (isPreviewEnabled)
            {
                formatInfo._available.Add(new DWOutputItem { Format = DWOutputFormat.Preview, Label = Resources.Resources.Preview });
            }

            // PDF is offered when flagged. It is also the fallback for a non-cube item with no
            // HTML flag and no configured formats, so such an item still has one format.
            if (dvMenuExeItem.PDF || (!isCubeReport && !dvMenuExeItem.HTML && dvMenuExeItem.Formats.Count() == 0))
            {
                formatInfo._available.Add(new DWOutputItem { Format = DWOutputFormat.PDF, Label = "PDF" });
            }

            // HTML and preview exclude each other: with preview enabled, HTML is not offered even
            // if it is flagged.
            if (!isPreviewEnabled && dvMenuExeItem.HTML)
            {
                formatInfo._available.Add(new DWOutputItem { Format = DWOutputFormat.HTML, Label = "HTML" });
            }

            // For cubes, the HTML format stands for the OWC cube view, hence its label.
            if (isCubeReport && dvMenuExeItem.OWCCub && isOWCCubeEnabled)
            {
                formatInfo._available.Add(new DWOutputItem { Format = DWOutputFormat.HTML, Label = "OWC Cube" });
            }

            if (isCubeReport)
            {
                // The pivot table is offered whenever OWC is not usable, so every cube gets either
                // the OWC item or this one.
                if (dvMenuExeItem.XLSMCub || !dvMenuExeItem.OWCCub || !isOWCCubeEnabled)
                {
                    formatInfo._available.Add(new DWOutputItem { Format = DWOutputFormat.ExcelPT, Label = "Excel Pivot Table" });
                }
            }

            if (isCubeReport && dvMenuExeItem.XLSMCubFormat.Roambi)
            {
                formatInfo._available.Add(new DWOutputItem { Format = DWOutputFormat.ExcelRoambi, Label = "Excel 2007 Roambi" });
            }

            // Configured formats named WebQuery or Preview (case-insensitive) are dropped, and
            // Preview already has its own item. Database formats are dropped unless
            // IncludeDatabaseOutputs is set.
            foreach (string dvFormat in dvMenuExeItem.Formats)
            {
                string outputExtension;
                dvMenuExeItem.BaseConfigFormats.TryGetValue(dvFormat, out outputExtension);

                // database formats are only kept if asked for
                if (!IncludeDatabaseOutputs && outputExtension == DVOutputFormatInfo.Database)
                    continue;

                if (dvFormat.Equals(DVOutputFormatInfo.WebQuery, StringComparison.InvariantCultureIgnoreCase))
                    continue;

                if (dvFormat.Equals(DVOutputFormatInfo.Preview, StringComparison.InvariantCultureIgnoreCase))
                    continue;

                formatInfo._others.Add(dvFormat);
            }

            // A single Others entry stands for all configured formats and goes last in the list.
            if (formatInfo._others.Count() > 0)
            {
                formatInfo._available.Add(new DWOutputItem { Format = DWOutputFormat.Others, Label = Resources.Menus.ShowParameters_Others });
            }            

            // select format

            if (format != null)
            {
                // Fixed keywords are matched case-insensitively and selected only when the item's
                // flags allow them; otherwise Format stays None for the fallbacks below. HTML4 is
                // treated as HTML.
                switch (format.ToUpper())
                {
					case "PDF":       if (dvMenuExeItem.PDF)              formatInfo.Format = DWOutputFormat.PDF;             break;
					
					case "HTML":
					// For cubes, HTML selects the OWC view and requires OWC to be enabled. For
					// other items it requires the HTML flag.
					case "HTML4":	 if (isCubeReport)	{ if (dvMenuExeItem.OWCCub && isOWCCubeEnabled) formatInfo.Format = DWOutputFormat.HTML; }
							         else if (dvMenuExeItem.HTML)			{ formatInfo.Format = DWOutputFormat.HTML; }
									 break;
                    
					case "CUBXLSM":   if (isCubeReport && dvMenuExeItem.XLSMCub) formatInfo.Format = DWOutputFormat.ExcelPT;	                        break;
                    
					case "ROAMBI":    if (isCubeReport && dvMenuExeItem.XLSMCubFormat.Roambi) formatInfo.Format = DWOutputFormat.ExcelRoambi;  break;
					
					// Preview and configured names are compared against the original string, so
					// their case must match exactly, unlike the keywords above.
					default:
                        if (isPreviewEnabled && format == DVOutputFormatInfo.Preview)
                        {
                            formatInfo.Format = DWOutputFormat.Preview;
                            break;
                        }

                        if (formatInfo._others.Contains(format))
                        {
                            formatInfo.Format = DWOutputFormat.Others;
                            formatInfo.FormatName = format;
                        }
                        break;
                }
            }

            // A cube with no usable request falls back to OWC when OWC is enabled and flagged, or
            // to PDF when OWC is disabled and PDF is flagged. The two tests can never both hold.
            if (isCubeReport && formatInfo.Format == DWOutputFormat.None)
            {
                if (isOWCCubeEnabled && dvMenuExeItem.OWCCub)       { formatInfo.Format = DWOutputFormat.HTML; }
                if (!isOWCCubeEnabled && dvMenuExeItem.PDF)         { formatInfo.Format = DWOutputFormat.PDF; }
            }

			// Anything still unselected takes the first available item. For example, a non-cube
			// item with PDF unflagged, no HTML and no configured formats that asks for "pdf" is
			// not matched by the switch, but PDF is its only item, so it is chosen here.
			formatInfo.InitializeDefaultFormat();
			formatInfo.FormatOptions = options;
			
            // done

            return formatInfo;
        }
    }
}
