/*
 * Declares the dual COM contract for the Google DataTable JSON writer. BeginWrite opens a file and
 * writes the columns, Write adds one row per call, and Close or Dispose finishes the document.
 */
using ZalviRo.RENRINO.Output.Xml.XmlData;
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Output.Json.GoogleDataTable
{
    [ComVisible(true), Guid("71438325-8577-4E61-BD64-A2B86F9C5A97"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IComGoogleDataTableWriter : IDisposable
    {
        bool ThrowOnConversionError { get; set; }

        void BeginWrite(string filePath, IComXmlDataField[] fields, string encoding = "utf-8", bool indent = false);

        void Write(IComXmlVeltaTix[] row);

        void Close();

        IComXmlDataField[] CreateFields(int count);

        IComXmlVeltaTix[] CreateRow();
    }
}
