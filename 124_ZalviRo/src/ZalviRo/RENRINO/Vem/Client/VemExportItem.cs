/*
 * Wraps one COM export item: each interface member forwards to the wrapped object,
 * GetParametersAsEnumerable turns the late-bound parameter collection into an ordinary sequence,
 * and Dispose releases the COM reference. Instances come from VemExportManager.GetExportItem, and
 * the wrapper must not be used after Dispose because the wrapped reference is cleared.
 */
using D7VEMLib;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Vem.Client
{
    public class VemExportItem : IVemExportItem
    {
        private IVEMExportItem _exportItem;
        private bool _disposed;

        /// <summary>
        /// Internal, so outside the assembly wrappers are obtained through the manager; the wrapper
        /// takes over the reference and releases it in Dispose.
        /// </summary>
        internal VemExportItem(IVEMExportItem exportItem)
        {
            _exportItem = exportItem;
        }

        /// <summary>
        /// An iterator: GetParameters is not called until enumeration starts, and the collection is
        /// read through dynamic binding. Count is re-read before each step and items are fetched by
        /// index from 0 to Count-1, so a collection with Count 3 yields items 0, 1 and 2.
        /// Enumerating twice calls GetParameters twice; materialize with ToList to read once.
        /// </summary>
        public IEnumerable<object> GetParametersAsEnumerable(VEMGetDatabaseConnectionInfos vemGetDatabaseConnectionInfos)
        {
            //we need to convert to IEnumerable to avoid problems with "not found member On methods with one parameter.
            //http://stackoverflow.com/questions/13632959/enumerating-com-parameter-objects-on-net-c-sharp/13638134#13638134
            dynamic parameters = GetParameters(vemGetDatabaseConnectionInfos);
            for(int i = 0; i < parameters.Count; i++)
            {
                yield return parameters[i];
            }
        }

        #region Delegate
        public void AddObject(string Identifier, object pInterface)
        {
            _exportItem.AddObject(Identifier, pInterface);
        }

        public void EndExport()
        {
            _exportItem.EndExport();
        }

        public int ExportHTML(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, string PreferredTempPath, int ExportFlags)
        {
            return _exportItem.ExportHTML(pGetDatabaseConnectionInfos, PreferredTempPath, ExportFlags);
        }

        public void ExportOutputFormat(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, string OutputFormatName, string InitialFile, string Topic, string FileNameOutFormat, string PreferredTempPath, int ExportFlags)
        {
            _exportItem.ExportOutputFormat(pGetDatabaseConnectionInfos, OutputFormatName, InitialFile, Topic, FileNameOutFormat, PreferredTempPath, ExportFlags);
        }

        public void ExportPDF(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, string PreferredTempPath, int ExportFlags)
        {
            _exportItem.ExportPDF(pGetDatabaseConnectionInfos, PreferredTempPath, ExportFlags);
        }

        public string GenerateJSONParameters(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos)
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

        public string GetPagePath(int index)
        {
            return _exportItem.GetPagePath(index);
        }

        public object GetParameters(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos)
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

        #region IDisposable

        /// <summary>
        /// FinalReleaseComObject drops the runtime wrapper's whole reference count at once, so any
        /// other managed reference to the same COM object becomes unusable afterwards. The
        /// IsComObject check skips release for a non-COM implementation, and the flag makes
        /// repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                if (_exportItem != null)
                {
                    if (Marshal.IsComObject(_exportItem))
                        Marshal.FinalReleaseComObject(_exportItem);
                    _exportItem = null;
                }
                _disposed = true;
            }
        }

        #endregion
    }
}
