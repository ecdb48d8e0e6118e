namespace DVBLL
{
    /// <summary>The names of the output formats the portal asks of the engine, and their file extensions.</summary>
    public partial class DVOutputFormatInfo
    {
        public const string WebQuery = "Web Query";
        public const string GoogleDataTable = "Google Data Table";
        public const string Atom = "Atom";
        public const string PivotDataTable = "Pivot Data Table";
        public const string REST = "REST";
        public const string Preview = "Preview";
        public const string TabularDataCacheUpdate = "Tabular Data Cache Update";
        // extensions (DVMenuExeItem.BaseConfigFormats values)
        public const string ExcelXLS = "xls";
        public const string ExcelXLSX = "xlsx";
        public const string Database = "db";
    }
}
