/*
 * Declares the COM-visible contract of a tabular sheet writer, the flags used to create it, and a
 * provider that either creates a new writer for a target file, sheet and template, or wraps an
 * existing writer as a multi-row writer.
 */
using System;
using System.Runtime.InteropServices;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

using DDIXLib;

using Zalviro.IO.Compression;

using ZalviRo.Core.Collections;
using ZalviRo.Core.Strings;
using ZalviRo.Microsoft.DocumentFormat.OpenXml.Threading;

using Ex = DocumentFormat.OpenXml.Spreadsheet;
using System.Runtime.InteropServices.ComTypes;

namespace ZalviRo.Microsoft.DocumentFormat.OpenXml
{
    [ComVisible(true)]
    [Guid("09009B6F-3B22-45b9-BB1C-13FDC94BFFAC")]
    [Flags]
    public enum CreateWriterFlags
    {
        Zero = 0,
        Default = 0,
        /// <summary>
        /// Bit flags: KeepSheet1 is 0x01, MRowsWriterWrapper is 0x02 and DisableAutomaticGCCollect
        /// is 0x04, and they can be combined.
        /// </summary>
        KeepSheet1 = 0x01,
        MRowsWriterWrapper = 0x02,
        DisableAutomaticGCCollect = 0x04,
    }

    [ComVisible(true)]
    [Guid("C31ECC73-0A77-4569-BA14-180551E1FC12")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISAXExcelTabularDataWriter
    {
        uint GetOrCreateNumberingFormat(string format);
        /// <summary>
        /// The formats arrays are uint, the same type that GetOrCreateNumberingFormat returns.
        /// </summary>
        void PrepareToWrite(int firstRow, int firstColumn, DDI_DataTypes[] types, uint[] formats);
        void Write(object[] data);
        void WriteEx(object[] data, DDI_DataTypes[] types, uint[] formats);
        void FinishWrite();
        void Close();
    }

    [ComVisible(true)]
    [Guid("5B7223F5-E34E-485e-A61B-F38D08A53BF4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISAXExcelTabularDataWriterProvider
    {
        ISAXExcelTabularDataWriter CreateNew(string targetFile, string sheetName, string templateXlsxFile, CreateWriterFlags flags);
        /// <summary>
        /// Takes an existing writer together with CreateMRowsWriterFlags, not CreateWriterFlags.
        /// </summary>
        ISAXExcelTabularDataWriter CreateMRowsWriter(ISAXExcelTabularDataWriter I, CreateMRowsWriterFlags flags);
    }
}
