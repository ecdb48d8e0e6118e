using System;
using d7vnrtEXLib;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Project
{
    /// <summary>
    /// Wraps the metadata COM object of an open project and releases it when disposed.
    /// </summary>
    public class WFVMetaData: IDisposable
    {
        private IZalviRoMetaData _metadataInst;

        /// <summary>
        /// The new object takes ownership of inst and releases it in Dispose.
        /// </summary>
        internal WFVMetaData(IZalviRoMetaData inst)
        {
            _metadataInst = inst;
        }

        /// <summary>
        /// Retrieves the String with the specified name in the metadata.
        /// </summary>
        public string Get(string name)
        {
            return this._metadataInst.Get(name);
        }

        /// <summary>
        /// Sets the String with the specified name in the metadata.
        /// </summary>
        public void Set(string name, string value)
        {
            this._metadataInst.Set(name, value);
        }

        /// <summary>
        /// Safe to call more than once because the reference is cleared after release.
        /// </summary>
        public void Dispose()
        {
            if (_metadataInst != null)
            {
                if (Marshal.IsComObject(_metadataInst))
                    Marshal.ReleaseComObject(_metadataInst);
                _metadataInst = null;
            }
        }

    }
}
