/*
 * Wraps a COM export manager for one subscription: it forwards calls to the wrapped object, wraps
 * entered export items in disposable VemExportItem objects, and releases the COM reference when
 * disposed.
 */
using D7VEMLib;
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Vem.Client
{
    public class VemExportManager : IVemExportManager
    {
        private IVEMExportManager _exportManager;
        private bool _disposed;

        internal VemExportManager(IVEMExportManager exportManager)
        {
            _exportManager = exportManager;
        }

        #region Custom methods
        /// <summary>
        /// Each call enters the item anew and returns a fresh wrapper that the caller owns and must
        /// dispose, as VemExportData does with using blocks.
        /// </summary>
        public IVemExportItem GetExportItem(int id)
        {
            return new VemExportItem(this.Enter(id));
        }

        #endregion

        #region Delegation

        public void BrowseExportItems(ref object ret)
        {
            _exportManager.BrowseExportItems(ref ret);
        }

        public string ConnectionID()
        {
            return _exportManager.ConnectionID();
        }

        public void Delete(int ID)
        {
            _exportManager.Delete(ID);
        }

        public void DeleteEx(int ID, bool bPurgeTempFiles)
        {
            _exportManager.DeleteEx(ID, bPurgeTempFiles);
        }

        public VEMExportItem Enter(int ID)
        {
            return _exportManager.Enter(ID);
        }

        public int PrepareNewExport(string ProjectPath, int ItemType, string ItemName)
        {
            return _exportManager.PrepareNewExport(ProjectPath, ItemType, ItemName);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases the whole COM reference at once; later calls to the delegating members fail
        /// because the reference is cleared, and a second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                if (_exportManager != null)
                {
                    if (Marshal.IsComObject(_exportManager))
                        Marshal.FinalReleaseComObject(_exportManager);
                    _exportManager = null;
                }
                _disposed = true;
            }
        }

        #endregion
    }
}
