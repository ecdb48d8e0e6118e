using System;
using System.IO;

namespace DVBLL
{
    /// <summary>
    /// How the portal sends an output: Download (a file as it is), Print/PrintCube (a page of the
    /// renderer), Error (the label's own answer: Google data table, pivot table, web query, REST...),
    /// HTML and XML (the query's rows as a page or a document). Older pages name the values otherwise.
    /// </summary>
    public enum DVOutputFormat
    {
        Download = 0,
        Unknown = Download,
        Print = 1,
        PrintCube = 2,
        Error = 3,
        GoogleDataTable = Error,
        Preview = Error,
        HTML = 4,
        XML = 5
    }

    public partial class DVOutputFormatInfo
    {
        public const string HTMLLabel = "HTML";
        public const string XMLLabel = "XML";

        public DVOutputFormat Format { get; set; }
        /// <summary>The format as the request named it (DVQS.GetFormat).</summary>
        public string FormatLabel { get; set; }
        /// <summary>The name of the format for the engine's export service.</summary>
        public string ExportFormat { get; set; }

        public static DVOutputFormatInfo Parse(string format, string options)
        {
            return Parse(format, options, null, false);
        }

        /// <summary>
        /// The output of a request's format label; no label is the page of rows (HTML). A label the item
        /// maps to a file extension (BaseConfigFormats) is a file to download.
        /// </summary>
        public static DVOutputFormatInfo Parse(string format, string options, DVMenuExeItem dvMenuExeItem, bool owcCubeEnabled)
        {
            string label = string.IsNullOrEmpty(format) ? HTMLLabel : format;
            switch (label.ToLowerInvariant())
            {
                case "html":
                    return new DVOutputFormatInfo { Format = DVOutputFormat.HTML, FormatLabel = format, ExportFormat = "HTML" };
                case "xml":
                    return new DVOutputFormatInfo { Format = DVOutputFormat.XML, FormatLabel = format, ExportFormat = "XML Data" };
                case "google data table":
                case "preview":
                case "rest":
                    return new DVOutputFormatInfo { Format = DVOutputFormat.Error, FormatLabel = Canonical(label), ExportFormat = "DataTable JSON" };
                case "pivot data table":
                    return new DVOutputFormatInfo { Format = DVOutputFormat.Error, FormatLabel = PivotDataTable, ExportFormat = "Pivot JSON" };
                case "web query":
                    return new DVOutputFormatInfo { Format = DVOutputFormat.Error, FormatLabel = WebQuery, ExportFormat = "HTML" };
                case "atom":
                    return new DVOutputFormatInfo { Format = DVOutputFormat.Error, FormatLabel = Atom, ExportFormat = Atom };
                case "xlsx":
                case "excel":
                    return new DVOutputFormatInfo { Format = DVOutputFormat.Download, FormatLabel = format, ExportFormat = "XLSX" };
            }
            string extension;
            if (dvMenuExeItem != null && dvMenuExeItem.BaseConfigFormats.TryGetValue(label, out extension))
                return new DVOutputFormatInfo { Format = DVOutputFormat.Download, FormatLabel = format, ExportFormat = label };
            throw new ArgumentException("unknown output format: " + format, "format");
        }

        private static string Canonical(string label)
        {
            foreach (string known in new[] { GoogleDataTable, Preview, REST })
                if (string.Equals(known, label, StringComparison.OrdinalIgnoreCase))
                    return known;
            return label;
        }

        /// <summary>The output of a file found on disk, by its extension (".htm", ".xml", anything else: a download).</summary>
        public static DVOutputFormatInfo FromExtension(string extension)
        {
            switch ((extension ?? string.Empty).ToLowerInvariant())
            {
                case ".htm":
                case ".html":
                    return new DVOutputFormatInfo { Format = DVOutputFormat.HTML };
                case ".xml":
                    return new DVOutputFormatInfo { Format = DVOutputFormat.XML };
                default:
                    return new DVOutputFormatInfo { Format = DVOutputFormat.Download };
            }
        }
    }
}
