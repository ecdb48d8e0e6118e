/*
 * Wraps the COM Running Object Table to fetch ID7Data objects registered under a file moniker
 * built from a name. The table is obtained lazily on the first lookup and held until Cleanup,
 * which both Dispose and the finalizer call. Every non-zero HRESULT along the way becomes a
 * managed exception, so the int-returning lookup can only return 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using sqlXLib;

namespace sqlX.Wrappers.Client
{
    public class ClientApp : IDisposable
    {
        private IRunningObjectTable m_pROT;
        public ClientApp() => m_pROT = null;
        ~ClientApp() => Dispose(false);

        public int Initialize()
        {
            int hr = GetRunningObjectTable(0, out m_pROT);
            if (hr != 0) throw GetExceptionForHR(hr);
            return 0;
        }

        private static Exception GetExceptionForHR(int hr)
        {
            Exception ex = Marshal.GetExceptionForHR(hr);
            // Marshal.GetExceptionForHR returns null for success codes, so a non-zero success such
            // as 1 falls back to a generic exception reading COM Error: 0x00000001.
            if (null == ex) ex = new Exception($"COM Error: 0x{hr:X8}");
            return ex;
        }

        public ID7Data GetDataObjectFromROT(string serverName)
        {
            int hr = GetDataObjectFromROT(serverName, out ID7Data ppDataObject);
            if (hr != 0) throw GetExceptionForHR(hr);
            return ppDataObject;
        }

        public int GetDataObjectFromROT(string serverName, out ID7Data ppDataObject)
        {
            ppDataObject = null;

            if (m_pROT == null)
                Initialize();

            // This check runs after the lazy Initialize, so an empty name is rejected only once
            // the table has been fetched.
            if (string.IsNullOrEmpty(serverName) || m_pROT == null) throw GetExceptionForHR(unchecked((int)0x80070057));

            int hr = 0;
            IMoniker moniker = null;
            object runningObject = null;

            try
            {
                // GetObject only finds an object whose registered moniker matches this !:-prefixed
                // name.
                string szMoniker = $"!:{serverName}";
                hr = CreateFileMoniker(szMoniker, out moniker);
                if (hr != 0) throw GetExceptionForHR(hr);
                hr = m_pROT.GetObject(moniker, out runningObject);
                if (hr != 0) throw GetExceptionForHR(hr);
                ppDataObject = runningObject as ID7Data;
                // A running object that does not implement ID7Data also throws, with its own fixed
                // HRESULT.
                if (ppDataObject == null) throw GetExceptionForHR(unchecked((int)0x80004002));
                return 0;
            }
            finally
            {
                // The moniker is released on both the success path and the failure path.
                if (moniker != null)
                    Marshal.ReleaseComObject(moniker);
            }
        }

        public void Cleanup()
        {
            if (m_pROT != null)
            {
                Marshal.ReleaseComObject(m_pROT);
                m_pROT = null;
            }
        }

        [DllImport("ole32.dll", EntryPoint = "CreateFileMoniker")]
        private static extern int CreateFileMoniker([MarshalAs(UnmanagedType.LPWStr)] string lpszPathName, out IMoniker ppmk);

        [DllImport("ole32.dll", EntryPoint = "GetRunningObjectTable")]
        private static extern int GetRunningObjectTable(int reserved, out IRunningObjectTable pprot);

        private bool _disposed;

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes Cleanup run at most once, whether it is reached through Dispose,
            // through repeated Dispose calls or through the finalizer.
            if (!this._disposed)
            {
                // get rid of managed resources
                if (disposing)
                { // get rid of other managed resources
                }
                // get rid of unmanaged resources
                Cleanup();
                _disposed = true;
            }
        }

        public void Dispose()
        {
            // we are handling the cleanup
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
