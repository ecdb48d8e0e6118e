/*
 * Wraps a COM export item so it can be used through IVemExportItem and the COM interface, and
 * released when the caller is done with it. Each COM member is passed on unchanged to the wrapped
 * object. GetParametersAsEnumerable adds lazy iteration over the parameter collection, and Dispose
 * releases the COM reference. Do not call members after Dispose, because the wrapped reference is
 * then null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Vem.Client
{
    public class VemExportItem
        : IVemExportItem, D7VEMLib.IVEMExportItem, IDisposable
    {
        /// <summary>
        /// The wrapped COM object. This instance owns it and sets it to null once it is released.
        /// </summary>
        private D7VEMLib.IVEMExportItem _exportItem;
        private bool _disposed;

        /// <summary>
        /// The constructor is internal, so instances are created inside the assembly, for example
        /// by VemExportManager.GetExportItem, which passes in the object returned by Enter.
        /// </summary>
        internal VemExportItem(D7VEMLib.IVEMExportItem exportItem)
        {
            _exportItem = exportItem;
        }

        #region IVEMExportItem Members

        /// <summary>
        /// This is an iterator, so GetParameters is not called until enumeration starts. The
        /// dynamic collection is then read by index from 0 to Count - 1, with Count read again on
        /// each pass. A collection of 3 yields items 0, 1 and 2; an empty one yields nothing.
        /// VemExportData calls ToList on the result so the parameters are read while impersonation
        /// is active.
        /// </summary>
        public IEnumerable<object> GetParametersAsEnumerable(D7VEMLib.VEMGetDatabaseConnectionInfos vemGetDatabaseConnectionInfos)
        {
            dynamic parameters = this.GetParameters(vemGetDatabaseConnectionInfos);

            for (int i = 0; i < parameters.Count; i++)
            {
                yield return parameters[i];
            }
        }

        public void AddObject(string Identifier, object pInterface)
        {
            _exportItem.AddObject(Identifier, pInterface);
        }

        public void EndExport()
        {
            _exportItem.EndExport();
        }

        public int ExportHTML(D7VEMLib.VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, string PreferredTempPath, int ExportFlags)
        {
            return _exportItem.ExportHTML(pGetDatabaseConnectionInfos, PreferredTempPath, ExportFlags);
        }

        public void ExportOutputFormat(D7VEMLib.VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, string OutputFormatName, string InitialFile, string Topic, string FileNameOutFormat, string PreferredTempPath, int ExportFlags)
        {
            _exportItem.ExportOutputFormat(pGetDatabaseConnectionInfos, OutputFormatName, InitialFile, Topic, FileNameOutFormat, PreferredTempPath, ExportFlags);
        }

        public void ExportPDF(D7VEMLib.VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, string PreferredTempPath, int ExportFlags)
        {
            _exportItem.ExportPDF(pGetDatabaseConnectionInfos, PreferredTempPath, ExportFlags);
        }

        public string GenerateJSONParameters(D7VEMLib.VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos)
        {
            return _exportItem.GenerateJSONParameters(pGetDatabaseConnectionInfos);
        }

        public string GetDefaultDestination()
        {
            return _exportItem.GetDefaultDestination();
        }

        public string GetElementPath(int index, string Identifier)
        {
            return _exportItem.GetElementPath(index, Identifier);
        }

        /// <summary>
        /// The index is passed through as given; VemExportData asks for page 1 after
        /// ExportOutputFormat returns.
        /// </summary>
        public string GetPagePath(int index)
        {
            return _exportItem.GetPagePath(index);
        }

        public object GetParameters(D7VEMLib.VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos)
        {
            return _exportItem.GetParameters(pGetDatabaseConnectionInfos);
        }

        public string ItemName
        {
            get { return _exportItem.ItemName; }
        }

        public int ItemType
        {
            get { return _exportItem.ItemType; }
        }

        public string ProjectName
        {
            get { return _exportItem.ProjectName; }
        }

        public int State
        {
            get { return _exportItem.State; }
        }

        public string LEOItemID
        {
            get { return _exportItem.LEOItemID; }
        }

        #endregion

        public void Dispose()
        {
            if (!_disposed)
            {
                if (_exportItem != null)
                {
                    // FinalReleaseComObject sets the runtime callable wrapper's reference count to
                    // zero at once, so the COM object is released however many references to it
                    // exist in this process. Setting the field to null and the _disposed flag
                    // together make a second Dispose call do nothing.
                    Marshal.FinalReleaseComObject(_exportItem);
                    _exportItem = null;
                }
                _disposed = true;
            }
        }
    }
}
