/*
 * Declares a dual COM contract for a pivot data table writer whose members match the Google
 * DataTable writer interface. Clients call BeginWrite, then Write for each row, then Close or
 * Dispose.
 */
using ZalviRo.RENRINO.Output.Xml.XmlData;
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Output.Json.PivotDataTable
{
    [ComVisible(true), Guid("4B69F9DB-0E37-41D9-BC88-7A2BFC9C1184"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IComPivotDataTableWriter : IDisposable
    {
        bool ThrowOnConversionError { get; set; }

        void BeginWrite(string filePath, IComXmlDataField[] fields, string encoding = "utf-8", bool indent = false);

        void Write(IComXmlVeltaTix[] row);

        void Close();

        IComXmlDataField[] CreateFields(int count);

        IComXmlVeltaTix[] CreateRow();
    }
}
