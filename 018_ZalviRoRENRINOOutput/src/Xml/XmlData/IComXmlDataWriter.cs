/*
 * Declares the dual COM contract for an XML data writer. It follows the same BeginWrite, Write and
 * Close sequence as the JSON writers, with an extra columnNameAsTag flag on BeginWrite.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Output.Xml.XmlData
{
    [ComVisible(true), Guid("FFC1F9A5-C7FC-4F4C-98C9-C7F229AFA6E9"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IComXmlDataWriter : IDisposable
    {
        void BeginWrite(string filePath, IComXmlDataField[] fields, string encoding = "utf-8", bool indent = false, bool columnNameAsTag = false);

        void Write(IComXmlVeltaTix[] row);

        void Close();

        IComXmlDataField[] CreateFields(int count);

        IComXmlVeltaTix[] CreateRow();
    }
}
