// The report engine's type library d7vnrtEXLib, declared once for the whole library. Each part
// embedded only the members it called (061, 088, 095, 103, 107); these interfaces are the union of
// those pieces, with the GUIDs and DispIds the pieces give. Where no piece gives a DispId (the
// project members known only from 103's IProject) a free slot is used, and where no piece gives a
// GUID the interface is declared without [ComImport]. The coclass interfaces (*XO) follow the
// tlbimp pattern; CnDvnrtEXO is created by `new` and stands for the stand-in engine of this folder.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
    [ComImport, Guid("94D55C79-F343-4ED7-AF28-CA460A655F15")]
    public interface ICnDvnrt
    {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IZalviRoProject GetProject();
    }

    [ComImport, Guid("94D55C79-F343-4ED7-AF28-CA460A655F15"), CoClass(typeof(CnDvnrtEX))]
    public interface CnDvnrtEXO : ICnDvnrt
    {
    }

    [ComImport, Guid("AA97C9F3-9F45-47F2-B449-F75DBFCD86EC")]
    public interface IZalviRoProject
    {
        [DispId(1)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(2)]
        void Open([In, MarshalAs(UnmanagedType.BStr)] string pszFileName);

        [DispId(3)]
        void Close();

        [DispId(4)]
        string NameOut { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(5)]
        void SetLogin([In, MarshalAs(UnmanagedType.BStr)] string pszAlias, [In, MarshalAs(UnmanagedType.BStr)] string pszUserId, [In, MarshalAs(UnmanagedType.BStr)] string pszPswd);

        [DispId(6)]
        void SetLoginEx([In, MarshalAs(UnmanagedType.BStr)] string pszAlias, [In, MarshalAs(UnmanagedType.BStr)] string pszUserId, [In, MarshalAs(UnmanagedType.BStr)] string pszPswd, [In, MarshalAs(UnmanagedType.BStr)] string pszNTUserId);

        [DispId(7)]
        ZalviRoQueryItemsXO Queries { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(8)]
        ZalviRoParametersXO Parameters { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(9)]
        ZalviRoPrintInfosXO PrintInfos { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(10)]
        void d7Print([In, MarshalAs(UnmanagedType.Struct)] object pProjectItem, [In, MarshalAs(UnmanagedType.Interface)] ZalviRoPrintInfosXO pPrintInfos);

        [DispId(11)]
        void Export([In, MarshalAs(UnmanagedType.Struct)] object pProjectItem, [In, MarshalAs(UnmanagedType.Struct)] object pExportInfos);

        [DispId(12)]
        ZalviRoExportHtmlInfosXO ExportHtmlInfos { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(13)]
        ZalviRoReportItemsXO Reports { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(14)]
        ZalviRoCubeItemsXO Cubes { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(15)]
        ZalviRoPivotItemsXO Pivots { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(16)]
        ZalviRoExportOutputInfosXO ExportOutputInfos { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(17)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string RunCommand([In, MarshalAs(UnmanagedType.BStr)] string pszAlias, [In, MarshalAs(UnmanagedType.BStr)] string pszCommand);

        /// <summary>
        /// Takes a VARIANT, so one method accepts both a file path string and a byte array.
        /// </summary>
        [DispId(18)]
        void Open2([In, MarshalAs(UnmanagedType.Struct)] object Variant);

        [DispId(19)]
        void SaveAs([In, MarshalAs(UnmanagedType.BStr)] string FileName);

        [DispId(20)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ZalviRoMetaDataXO GetMetaData();

        [DispId(21)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetSetOption([In] tagZalviRoProjectGetSetOptions option, [In, MarshalAs(UnmanagedType.Struct)] object infoData, [In, MarshalAs(UnmanagedType.Struct)] object extra);
    }

    [ComImport, Guid("B1162D5F-61FF-4E9A-8D64-972ADCBB2258")]
    public interface IZalviRoMetaData
    {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Get([In, MarshalAs(UnmanagedType.BStr)] string Name);

        [DispId(2)]
        void Set([In, MarshalAs(UnmanagedType.BStr)] string Name, [In, MarshalAs(UnmanagedType.BStr)] string Value);
    }

    [ComImport, Guid("DE221B2C-5DF6-4DC0-8E45-FC8DD98E7F6E")]
    public interface IZalviRoQueryItems : IEnumerable
    {
        /// <summary>
        /// Indexed by item name as a BSTR, the form used for project.Queries[name].
        /// </summary>
        [DispId(0)]
        IZalviRoPrjItemQueryBase this[[In, MarshalAs(UnmanagedType.BStr)] string ItemName] { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(1)]
        int Count { get; }

        /// <summary>
        /// DispId -4 is the COM enumerator member; foreach walks the queries through it.
        /// </summary>
        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }

    /// <summary>Reports of a project; 088 walks them with foreach. GUID not known from any part.</summary>
    public interface IZalviRoReportItems : IEnumerable
    {
    }

    /// <summary>Cubes of a project; 088 walks them with foreach. GUID not known from any part.</summary>
    public interface IZalviRoCubeItems : IEnumerable
    {
    }

    /// <summary>Pivots of a project; 088 walks them with foreach. GUID not known from any part.</summary>
    public interface IZalviRoPivotItems : IEnumerable
    {
    }

    /// <summary>Print settings of the engine's renderer; only handed on (103). GUID not known.</summary>
    public interface IZalviRoPrintInfos
    {
    }

    /// <summary>Export settings of the engine's renderer; only handed on (103). GUID not known.</summary>
    public interface IZalviRoExportOutputInfos
    {
    }

    /// <summary>HTML export settings of the engine's renderer; only handed on (103). GUID not known.</summary>
    public interface IZalviRoExportHtmlInfos
    {
    }

    [ComImport, Guid("BF47F811-B245-4DFD-B907-EF157187D695")]
    public interface IZalviRoPrjItemQueryBase
    {
        [DispId(1)]
        tagZalviRoProjectItemType Type { get; }

        /// <summary>
        /// Every project-item interface exposes its name at DispId 2.
        /// </summary>
        [DispId(2)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(3)]
        string NameOut { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(4)]
        bool Visible { get; }

        [DispId(5)]
        string Details { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(6)]
        string DefaultDestination { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(7)]
        IZalviRoSqlBase Data { [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Exposed to COM as the indexed property Parameters; C# reads it as query[n].
        /// </summary>
        [IndexerName("Parameters")]
        [DispId(8)]
        ZalviRoParametersXO this[[In] int WndParent] { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(9)]
        void SaveXML([In, MarshalAs(UnmanagedType.BStr)] string FileName);

        [DispId(10)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetXML();

        /// <summary>
        /// Like Data, but the flag asks for quiet mode, and a new data object is returned.
        /// </summary>
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IZalviRoSqlBase GetData2([In] bool ensureQuietMode);

        [DispId(13)]
        bool ODataEnabled { get; }

        [DispId(14)]
        int ODataCacheMode { get; }

        [DispId(15)]
        int ODataCacheDelay { get; }

        [DispId(16)]
        int ODataCacheDelayUnit { get; }

        [DispId(17)]
        bool ODataGlobalCache { get; }
    }

    [ComImport, Guid("3B837E87-CB11-46DF-A8EB-EE56AE244B8C")]
    public interface IZalviRoPrjItemQueryBase2 : IZalviRoPrjItemQueryBase
    {
        [DispId(18)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetNativeSQL([MarshalAs(UnmanagedType.Struct)] out object sourceAlias, [In, MarshalAs(UnmanagedType.Struct)] object extra);
    }

    [ComImport, Guid("D385434C-3277-4860-B727-3E8C799778DE")]
    public interface IZalviRoPrjItemReport
    {
        [DispId(2)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport, Guid("3DC4BC33-E09C-48E2-91A3-897365DD68D6")]
    public interface IZalviRoPrjItemCubeBase
    {
        [DispId(2)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport, Guid("A7F8454D-6E36-476A-B166-EC353EE15D1C")]
    public interface IZalviRoPrjItemPivot
    {
        [DispId(2)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport, Guid("7FD1C702-01DC-4609-8C73-72CAB89153E1")]
    public interface IZalviRoSqlBase
    {
        [DispId(1)]
        IZalviRoData Data { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// A query's result. Rows are fetched in batches: FirstRows gets the first batch and NextRows
    /// each later one, an array of row arrays; an empty batch ends the rows. The batches are
    /// VARIANTs, which callers of the embedded type saw as dynamic.
    /// </summary>
    [ComImport, Guid("70431921-B766-4303-9CD0-DED592C3A8A9")]
    public interface IZalviRoData
    {
        [DispId(1)]
        ZalviRoColumnsXO Columns { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(4)]
        bool AbortRow();

        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Struct)]
        dynamic FirstRows();

        [DispId(7)]
        [return: MarshalAs(UnmanagedType.Struct)]
        dynamic NextRows();
    }

    /// <summary>Between IZalviRoData and IZalviRoData3; no part calls a member of its own. GUID not known.</summary>
    public interface IZalviRoData2 : IZalviRoData
    {
    }

    [ComImport, Guid("1222B5AA-D138-4D04-8067-FC7A5142E636")]
    public interface IZalviRoData3 : IZalviRoData2
    {
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetID7DataMonikerName([In, MarshalAs(UnmanagedType.Struct)] object extra);
    }

    [ComImport, Guid("51924D4E-2B9B-4CA2-9D77-B28CC5ED3D71")]
    public interface IZalviRoColumns : IEnumerable
    {
        /// <summary>
        /// The index is passed as a VARIANT: a zero-based position or a column name.
        /// </summary>
        [DispId(0)]
        ZalviRoColumnXO this[[In, MarshalAs(UnmanagedType.Struct)] object Variant] { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(1)]
        int Count { get; }
    }

    [ComImport, Guid("85ECED17-CC5E-448B-B9D0-788E0F745316")]
    public interface IZalviRoColumn
    {
        [DispId(1)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(2)]
        tagZalviRoDataType Type { get; }

        [DispId(3)]
        int Length { get; }

        /// <summary>
        /// The number of decimal places.
        /// </summary>
        [DispId(4)]
        short Decimal { get; }

        [DispId(5)]
        string Heading { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(9)]
        string Description { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport, Guid("B047BE3C-F30A-49CA-89A1-C9F8E6DBB5CF")]
    public interface IZalviRoParameters : IEnumerable
    {
        [DispId(0)]
        ZalviRoParameterXO this[[In, MarshalAs(UnmanagedType.Struct)] object Variant] { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(1)]
        int Count { get; }

        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("460E2405-0F23-4C26-89D1-39B336596D4B")]
    public interface IZalviRoParameter
    {
        [DispId(1)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(2)]
        tagZalviRoDataTypeEnum Type { get; }

        /// <summary>
        /// A VARIANT in both directions.
        /// </summary>
        [DispId(3)]
        object Value { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set; }
    }

    // Coclass interfaces: each stands for its coclass and carries its default interface.
    [ComImport, Guid("DE221B2C-5DF6-4DC0-8E45-FC8DD98E7F6E")]
    public interface ZalviRoQueryItemsXO : IZalviRoQueryItems { }

    public interface ZalviRoReportItemsXO : IZalviRoReportItems { }

    public interface ZalviRoCubeItemsXO : IZalviRoCubeItems { }

    public interface ZalviRoPivotItemsXO : IZalviRoPivotItems { }

    [ComImport, Guid("B1162D5F-61FF-4E9A-8D64-972ADCBB2258")]
    public interface ZalviRoMetaDataXO : IZalviRoMetaData { }

    [ComImport, Guid("B047BE3C-F30A-49CA-89A1-C9F8E6DBB5CF")]
    public interface ZalviRoParametersXO : IZalviRoParameters { }

    [ComImport, Guid("460E2405-0F23-4C26-89D1-39B336596D4B")]
    public interface ZalviRoParameterXO : IZalviRoParameter { }

    [ComImport, Guid("51924D4E-2B9B-4CA2-9D77-B28CC5ED3D71")]
    public interface ZalviRoColumnsXO : IZalviRoColumns { }

    [ComImport, Guid("85ECED17-CC5E-448B-B9D0-788E0F745316")]
    public interface ZalviRoColumnXO : IZalviRoColumn { }

    public interface ZalviRoPrintInfosXO : IZalviRoPrintInfos { }

    public interface ZalviRoExportOutputInfosXO : IZalviRoExportOutputInfos { }

    public interface ZalviRoExportHtmlInfosXO : IZalviRoExportHtmlInfos { }

    /// <summary>
    /// Values follow the engine's numbering, not declaration order.
    /// </summary>
    public enum tagZalviRoProjectItemType
    {
        ZalviRoPrjItemUnknown = 0,
        ZalviRoPrjItemQuery = 1,
        ZalviRoPrjItemDDISql = 5,
        ZalviRoPrjItemReport = 2,
        ZalviRoPrjItemReportbook = 6,
        ZalviRoPrjItemPivot = 3,
        ZalviRoPrjItemCube = 4,
        ZalviRoPrjItemCubeConnect = 7
    }

    public enum tagZalviRoProjectGetSetOptions
    {
        UseWebPortalConnectionCache = 1,
        SetClientProcessAndThreadIDs = 2
    }

    /// <summary>
    /// Values are fixed by the engine's type library and leave gaps.
    /// </summary>
    public enum tagZalviRoDataType
    {
        d7tUnknown = 0,
        d7tString = 2,
        d7tLong = 4,
        d7tDouble = 5,
        d7tDate = 7,
        d7tTime = 8,
        d7tTimeStamp = 9
    }

    public enum tagZalviRoDataTypeEnum
    {
        vsUnknown = 0,
        vsString = 2,
        vsLong = 4,
        vsDouble = 5,
        vsDate = 7,
        vsTime = 8,
        vsTimeStamp = 9
    }
}
