/*
 * Turns DataTable packages produced on a worker thread into one forward-only DbDataReader for a
 * consumer thread. AddDataTable copies each package into one of two slots, each guarded by a
 * one-count semaphore, and signals that slot's auto-reset event. Read drains the current slot,
 * releases its semaphore, then waits for the next slot or for FinishedEvent. A dataTakenEvent
 * handshake lets the producer store a new package only after the consumer has picked up the
 * previous one. Producer errors are kept in LastException and rethrown where the consumer waits.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using ZalviRo.Data.Reader;
using System.Runtime.CompilerServices;

namespace ZalviRo.Sap.ERPconnect.Tables
{
    /// <summary>
    /// Asynchoneous version of ReadTable using DbDataReaderBase
    /// </summary>
    internal class SapTableDataReader : DbDataReaderBase
    {
        private DataTable schemaTable;

        
        internal Exception LastException = null;
        
        private EventWaitHandle[] receivedDTsEvents;
        private EventWaitHandle[] events;

        
        private DbDataReader currentDataReader;

        private DbDataReader dataReaderForGetSchema;
        /// <summary>
        /// Manual-reset, so once set it stays set; Start and doGetSchemaTable use it to know that
        /// rows exist.
        /// </summary>
        internal ManualResetEvent AtLeastOneDTReceived = new ManualResetEvent(false);
        /// <summary>
        /// Manual-reset and placed at index 2 of events, after both slot events. WaitAny picks the
        /// lowest signalled index, so pending packages are read before the finish is seen.
        /// </summary>
        internal ManualResetEvent FinishedEvent = new ManualResetEvent(false);
        private DbDataReader[] receivedDTs = new DbDataReader[2];
        /// <summary>
        /// Semaphore to lock the receivedDTs[i].
        /// </summary>
        private Semaphore[] receivedDTsInUseSemaphores = new Semaphore[2];
        private AutoResetEvent DT1ReceivedEvent = new AutoResetEvent(false);
        private AutoResetEvent DT2ReceivedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Starts signalled so the first package can be stored before any consumer exists. It is
        /// auto-reset, so each later store needs one pickup by Read.
        /// </summary>
        private AutoResetEvent dataTakenEvent = new AutoResetEvent(true);
        /// <summary>
        /// -1 until the first slot is taken, so Read skips the semaphore release on its first call.
        /// </summary>
        private int currentDTIndex = -1;

        #region Constructors

        /// <summary>
        /// Construct SapTableDataReader.
        /// </summary>
        public SapTableDataReader()
        {
            this.receivedDTsInUseSemaphores [0] = new Semaphore (1, 1);
            this.receivedDTsInUseSemaphores [1] = new Semaphore (1, 1);
            this.receivedDTsEvents = new EventWaitHandle[] { this.DT1ReceivedEvent, this.DT2ReceivedEvent };
            this .events = new EventWaitHandle[] { this.DT1ReceivedEvent, this.DT2ReceivedEvent, this.FinishedEvent };
        }

        #endregion //Constructors

        #region Methods

        internal void AddDataTable(DataTable dt)
        {
            // Blocks until Read has taken the previous package; for the first package it passes at
            // once.
            if (!this.dataTakenEvent.WaitOne())
                throw new ApplicationException("dataTakenEvent.WaitOne() failed.");
            int nextDT;
            DataTable idt;

            {
                WaitHandle[] waits = this.receivedDTsInUseSemaphores;

                // Takes whichever slot is free. The consumer holds the semaphore of the slot it is
                // reading, so while package 1 in slot 0 is being read, package 2 goes to slot 1.
                nextDT = EventWaitHandle.WaitAny(waits);
            }
            if (nextDT < 0 || nextDT > 1)
                throw new ApplicationException("WaitHandle.WaitAny(receivedDTsInUseSemaphores); failed.");
            // The copy decouples the stored reader from the caller's table, which may change after
            // this call returns.
            idt = dt.Copy();
            this.receivedDTs[nextDT] = idt.CreateDataReader();
            // Only the first package's reader is kept for GetSchemaTable.
            if (null == this.dataReaderForGetSchema)
                this.dataReaderForGetSchema = this.receivedDTs[nextDT];
            if (!this.events [nextDT].Set ())
                throw new ApplicationException("this.events[nextDT].Set() failed.");
            this.AtLeastOneDTReceived.Set();
        }

        internal void SetLastException(Exception ex)
        {
            lock (this)
                this.LastException = ex;
        }
        #endregion Methods

        #region protected overrides

        protected override DataTable doGetSchemaTable()
        {

            if (null == schemaTable)
            {
                // Blocks until the first package exists or the worker has finished.
                WaitHandle.WaitAny(new WaitHandle[] { this.AtLeastOneDTReceived, this.FinishedEvent });
                // Reached when the worker finished without sending a package: rethrow its error,
                // or report no schema.
                if (null == this.dataReaderForGetSchema)
                {
                    if (null != this.LastException)
                        throw this.LastException;
                    return null;
                }
                // Computed once and cached in schemaTable for later calls.
                this.schemaTable = this.dataReaderForGetSchema.GetSchemaTable();
            }

            return this.schemaTable;
        }

        /// <summary>
        /// Retrieve the i-th column from the current row.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        protected override object doGetData(int i)
        {
            // Valid only after Read has returned true; otherwise currentDataReader is null.
            return this.currentDataReader.GetValue(i);
        }
        #endregion


        public override bool Read()
        {
            bool r;
            // When the current slot is exhausted, currentDataReader is cleared so the block below
            // moves on to the next slot.
            if (null != this.currentDataReader)
            {
                r = this.currentDataReader.Read();
                if (!r)
                    this.currentDataReader = null;
            }
            else
                r = false;
            if (null == this.currentDataReader)
            {
                // Release the semaphored DT.
                if (this.currentDTIndex >= 0)
                    this.receivedDTsInUseSemaphores[this.currentDTIndex].Release();

                // Wait for either of the receivedDTs.
                EventWaitHandle[] eves = this.events;
                // The slot released just above can now be refilled by AddDataTable while this call
                // waits. Indexes 0 and 1 are the slots, and 2 is FinishedEvent.
                int waitResult = EventWaitHandle.WaitAny(eves);
                switch (waitResult)
                {
                    case 0:
                    case 1:
                        this.currentDTIndex = waitResult;
                        this.currentDataReader = this.receivedDTs[waitResult];
                        // Signalling dataTakenEvent lets a producer blocked in AddDataTable store
                        // its next package in the other slot.
                        if (!this.dataTakenEvent.Set())
                            throw new ApplicationException("dataTakenEvent.Set() failed.");
                        // The recursive call reads the first row of the new slot; an empty package
                        // leads to another wait for the following slot.
                        r = Read();
                        break;
                    // FinishedEvent stays set, so every later Read also lands here and either
                    // returns false or rethrows.
                    case 2:
                        if (null != this.LastException)
                            throw LastException;
                        r = false;
                        break;
                    default:
                        throw new ApplicationException("WaitHandle.WaitAny(this.events) failed.");
                }
            }
            return r;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }

}
