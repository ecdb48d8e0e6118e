/*
 * Wraps a COM export manager. Each COM member is passed on unchanged, and GetExportItem is added,
 * which enters an export by ID and returns it wrapped in a disposable VemExportItem. Dispose
 * releases only the manager's COM reference. The item returned by GetExportItem is a separate
 * wrapper that the caller must dispose on its own.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Vem.Client
{
    public class VemExportManager : 
        IVemExportManager, D7VEMLib.IVEMExportManager, IDisposable
    {
        private D7VEMLib.IVEMExportManager _exportManager;
        private bool _disposed;

        internal VemExportManager(D7VEMLib.IVEMExportManager exportManager)
        {
            _exportManager = exportManager;
        }

        #region IVemExportManager Members

        /// <summary>
        /// Each call enters the export again and creates a new wrapper, so repeated calls for one
        /// ID return distinct objects that each need their own Dispose.
        /// </summary>
        public IVemExportItem GetExportItem(int id)
        {
            return new VemExportItem(this.Enter(id));
        }

        #endregion

        #region IVEMExportManager Members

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

        public D7VEMLib.VEMExportItem Enter(int ID)
        {
            return _exportManager.Enter(ID);
        }

        public int PrepareNewExport(string ProjectPath, int ItemType, string ItemName)
        {
            return _exportManager.PrepareNewExport(ProjectPath, ItemType, ItemName);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (!_disposed)
            {
                if (_exportManager != null)
                {
                    // Uses the same release pattern as VemExportItem: a final release, then null,
                    // guarded by _disposed so that a second Dispose call does nothing.
                    Marshal.FinalReleaseComObject(_exportManager);
                    _exportManager = null;
                }
                _disposed = true;
            }
        }

        #endregion

        
    }
}
