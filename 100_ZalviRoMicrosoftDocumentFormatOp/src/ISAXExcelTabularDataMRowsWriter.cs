/*
 * Declares COM-visible flags and interfaces for writers that take many rows per call. A wrapper
 * exposes a replaceable controller and the number of rows it currently holds in memory. The
 * controller answers ShouldFlush, and the default controller adds a MaxRowsBeforeFlush setting.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ZalviRo.Core.Collections;
using ZalviRo.Core.Strings;
using ZalviRo.Microsoft.DocumentFormat.OpenXml.Threading;

namespace ZalviRo.Microsoft.DocumentFormat.OpenXml
{
    [ComVisible(true)]
    [Guid("F0CECE29-835F-4f75-B58F-205A0F341D7D")]
    [Flags]
    public enum CreateMRowsWriterFlags
    {
        /// <summary>
        /// Zero and Default are both 0; the other members are separate bits that can be combined.
        /// </summary>
        Zero = 0,
        Default = 0,
        MultiThreadedWrapper = 1,
        /// <summary>
        /// The bit values differ from those in CreateWriterFlags, where DisableAutomaticGCCollect
        /// is 0x04, so the two enums cannot be converted by value.
        /// </summary>
        DisableAutomaticGCCollect = 0x02,
    }

    [ComVisible(true)]
    [Guid("9473ECC7-F078-4ac6-9671-F786B3441BD9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISAXExcelTabularDataMRowsWriterWrapper
    {
        ISAXExcelTabularDataMRowsWriterWrapperController Controller { get; set; }
        int RowsInMemoryCount { get; }
    }

    [ComVisible(true)]
    [Guid("1B001C39-EEDB-4659-AE18-63078D4E138F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISAXExcelTabularDataMRowsWriterWrapperController
    {
        // Return true to flush
        bool ShouldFlush();
    }

    [ComVisible(true)]
    [Guid("5D886180-8FB8-4441-B64E-D4E81CA15DA1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISAXExcelTabularDataMRowsWriterWrapperDefaultController : ISAXExcelTabularDataMRowsWriterWrapperController
    {
        int MaxRowsBeforeFlush { get; set; }
    }

    [ComVisible(true)]
    [Guid("AC98913A-5321-4c1e-A9EF-7736F9AF842F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICOMSAXExcelTabularDataMRowsWriter
    {
        /// <summary>
        /// The COM-facing variant takes a flat object array.
        /// </summary>
        void WriteRows(object[] data);
    }

    public interface ISAXExcelTabularDataMRowsWriter
    {
        /// <summary>
        /// The managed variant takes a list of row arrays; WriterThread passes its queued rows
        /// through this method.
        /// </summary>
        void WriteRows(IList<object[]> data);
    }
}
