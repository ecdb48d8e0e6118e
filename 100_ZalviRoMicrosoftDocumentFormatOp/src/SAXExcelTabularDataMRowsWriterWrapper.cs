namespace ZalviRo.Microsoft.DocumentFormat.OpenXml
{
    using DDIXLib;
    using System.Collections.Generic;

    /// <summary>
    /// Buffers rows in memory and writes them in batches through the
    /// multi-row interface of the underlying writer.
    /// </summary>
    internal class SAXExcelTabularDataMRowsWriterWrapper : ISAXExcelTabularDataWriter, ISAXExcelTabularDataMRowsWriterWrapper, System.IDisposable
    {
        #region Private Static Aux Classes
        #region SAXExcelTabularDataMRowsWriterWrapper
        /// <summary>
        /// Wraps ICOMSAXExcelTabularDataMRowsWriter type.
        /// </summary>
        private class SAXExcelTabularDataMRowsWriterWithICOMSAXExcelTabularDataMRowsWriter : ISAXExcelTabularDataMRowsWriter
        {
            #region Private Data Members
            private ICOMSAXExcelTabularDataMRowsWriter mCOMRowsWriter;
            #endregion Private Data Members

            #region Constructors and Destructor
            public SAXExcelTabularDataMRowsWriterWithICOMSAXExcelTabularDataMRowsWriter(
                ICOMSAXExcelTabularDataMRowsWriter I)
            {
                mCOMRowsWriter = I;
            }
            #endregion Constructors and Destructor

            #region ISAXExcelTabularDataMRowsWriter Members
            public void WriteRows(IList<object[]> data)
            {
                int n = data.Count;
                if (n <= 0)
                {
                    return; // nothing to write
                }

                // create a simple array of n items
                object[] array = new object[n];
                int j = 0;
                foreach (object[] item in data)
                {
                    // Each row array becomes one element of the outer array handed to the COM
                    // writer.
                    array[j++] = item; // chain
                }

                mCOMRowsWriter.WriteRows(array); // array rows in
            }
            #endregion ISAXExcelTabularDataMRowsWriter Members
        }
        #endregion SAXExcelTabularDataMRowsWriterWrapper
        #endregion Private Static Aux Classes

        #region Protected Data Members
        /// <summary>
        /// Underlying writer. Set to null once the writer is closed or disposed.
        /// </summary>
        protected ISAXExcelTabularDataWriter writer;

        /// <summary>
        /// Writer used to store the buffered rows.
        /// </summary>
        protected ISAXExcelTabularDataMRowsWriter mRowsWriter;

        /// <summary>
        /// Rows kept in memory until the next flush.
        /// </summary>
        protected IList<object[]> rows = new List<object[]>();
        #endregion Protected Data Members

        #region Default & Own Constructors (1) and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SAXExcelTabularDataMRowsWriterWrapper"/> class.
        /// Wraps the specified <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">Underlying writer. Assumed not to be <codec>null</codec>.</param>
        public SAXExcelTabularDataMRowsWriterWrapper(ISAXExcelTabularDataWriter writer)
        {
            // Only the COM multi-row interface is accepted; any other writer throws here.
            if ((writer as ICOMSAXExcelTabularDataMRowsWriter) == null)
            {
                throw new System.ArgumentException("writer must implement ISAXExcelTabularDataMRowsWriter or ICOMSAXExcelTabularDataMRowsWriter");
            }

            // Backwards rows writer compatibility
            mRowsWriter = new SAXExcelTabularDataMRowsWriterWithICOMSAXExcelTabularDataMRowsWriter(writer as ICOMSAXExcelTabularDataMRowsWriter);

            this.writer = writer;
            // The default controller flushes once 10000 rows are in memory.
            this.Controller = new SAXExcelTabularDataMRowsWriterDefaultController(this, 10000);
        }
        #endregion Default & Own Constructors (1) and Destructor

        #region ISAXExcelTabularDataWriter Members
        #region Primitive
        public uint GetOrCreateNumberingFormat(string format)
        {
            // Also good for MT approach
            return this.writer.GetOrCreateNumberingFormat(format);
        }
        #endregion Primitive

        #region nonprimitive
        public void PrepareToWrite(int firstRow, int firstColumn, DDI_DataTypes[] types, uint[] formats)
        {
            // This method in base class is just a wrapper. Writes nothing.
            // Order is not important.

            // Also good for MT approach
            this.writer.PrepareToWrite(firstRow, firstColumn, types, formats);
        }

        public void Write(object[] data)
        {
            // The check comes before the add so that the buffer never grows past the controller
            // limit.
            flushIfRequired();

            this.rows.Add(data);
        }

        public void WriteEx(object[] data, DDI_DataTypes[] types, uint[] formats)
        {
            // Buffered rows are written first so that this row lands after them.
            flush();
            this.writer.WriteEx(data, types, formats);
        }

        public void FinishWrite()
        {
            // this is the end
            flush();
            this.writer.FinishWrite();
        }

        public void Close()
        {
            if (writer == null)
            {
                return; // only in "closed" state
            }

            flush();
            this.writer.Close();
            // Setting writer to null marks the wrapper as closed for Close and Dispose.
            writer = null;
        }
        #endregion nonprimitive
        #endregion ISAXExcelTabularDataWriter Members

        #region ISAXExcelTabularDataMRowsWriterWrapper Members
        public ISAXExcelTabularDataMRowsWriterWrapperController Controller { get; set; }

        public int RowsInMemoryCount
        {
            get { return this.rows.Count; }
        }

        /// <summary>
        /// Releases all the resources used by this writer.
        /// </summary>
        public void Dispose()
        {
            // use writer as marker
            // manage exceptions
            if (writer != null)
            {
                // this level will flush and then dispose the underlying writer
                try
                {
                    flush();

                    // Only a writer that implements IDisposable is disposed; exceptions from
                    // flushing or disposing are swallowed.
                    if (writer is System.IDisposable)
                    {
                        ((System.IDisposable)writer).Dispose();
                    }
                }
                catch (System.Exception) // ignore
                {
                }
            }
            // These are cleared even when writer was already null, so later writes fail instead of
            // reaching a closed writer.
            writer = null;
            mRowsWriter = null;
        }
        #endregion ISAXExcelTabularDataMRowsWriterWrapper Members

        #region Protected & Private Methods
        #region Private
        private void flushIfRequired()
        {
            if (this.Controller.ShouldFlush())
            {
                flush();
            }
        }
        #endregion Private

        #region Protected
        /// <summary>
        /// Stores cached rows calling the appropriate handler.
        /// </summary>
        protected virtual void flush()
        {
            // Clearing after the write keeps the rows when WriteRows throws.
            mRowsWriter.WriteRows(this.rows);
            this.rows.Clear();
        }
        #endregion Protected
        #endregion Protected & Private Methods
    }
}
