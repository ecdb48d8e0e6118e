namespace ZalviRo.Microsoft.DocumentFormat.OpenXml
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Default class implementing the <see cref="ISAXExcelTabularDataMRowsWriterWrapperDefaultController"/> interface.
    /// </summary>
    [Guid("01F828A8-C075-4af2-B2F6-8C2056472026"), ComVisible(true)]
    public class SAXExcelTabularDataMRowsWriterDefaultController : ISAXExcelTabularDataMRowsWriterWrapperController,
        ISAXExcelTabularDataMRowsWriterWrapperDefaultController
    {
        public SAXExcelTabularDataMRowsWriterDefaultController(ISAXExcelTabularDataMRowsWriterWrapper
            iSAXExcelTabularDataMRowsWriterWrapper, int maxRowsBeforeFlush)
        {
            // The controller only reads the row count of this wrapper; it never flushes by itself.
            this.iSAXExcelTabularDataMRowsWriterWrapper = iSAXExcelTabularDataMRowsWriterWrapper;
            this.MaxRowsBeforeFlush = maxRowsBeforeFlush;
        }

        /// <summary>
        /// The maximum rows that a row buffer can contain at any given time.
        /// 
        /// If this number is surpassed on a new Write then the buffer is flushed and then the new data is appended.
        /// </summary>
        public int MaxRowsBeforeFlush { get; set; }

        /// <summary>
        /// The wrapper whose rows in memory are checked.
        /// </summary>
        private ISAXExcelTabularDataMRowsWriterWrapper iSAXExcelTabularDataMRowsWriterWrapper;

        public bool ShouldFlush()
        {
            // The check is made before a row is added, so with a limit of 10000 a buffer holds up
            // to 10000 rows and the next Write flushes first.
            if (iSAXExcelTabularDataMRowsWriterWrapper.RowsInMemoryCount >= MaxRowsBeforeFlush)
            {
                return true;
            }

            return false;
        }
    }
}
