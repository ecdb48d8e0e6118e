/*
 * Owns one COM office object, obtained through a service provider when constructed: it forwards
 * subscription, deletion and object-creation calls, hands out disposable export managers per
 * subscriber id, and releases the COM reference on disposal. VemExportData opens a new instance
 * around each step and disposes it with using.
 */
using D7VEMLib;
using D7VEMSERVICELib;
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Vem.Client
{
    public class VemOffice : IVemOffice
    {
        private IVEMOffice _office;
        private bool _disposed;

        /// <summary>
        /// Activation happens here, so activation failures surface from the constructor.
        /// </summary>
        public VemOffice()
        {
            _office = GetVEMOffice();
        }

        #region Custom methods
        /// <summary>
        /// The subscriber id comes from Subscribe in VemExportData; the returned manager is a new
        /// wrapper the caller must dispose.
        /// </summary>
        public IVemExportManager GetExportManager(string subscriberId)
        {
            return new VemExportManager(Enter(subscriberId));
        }
        #endregion

        #region Delegation
        public void BrowseSubscribers(ref object ret)
        {
            _office.BrowseSubscribers(ref ret);
        }

        public object CreateObject(string ProgID)
        {
            return _office.CreateObject(ProgID);
        }

        public void Delete(string ID)
        {
            _office.Delete(ID);
        }

        public void DeleteAll()
        {
            _office.DeleteAll();
        }

        public VEMExportManager Enter(string ID)
        {
            return _office.Enter(ID);
        }

        public void OnOutputsChanged()
        {
            _office.OnOutputsChanged();
        }

        public string Subscribe()
        {
            return _office.Subscribe();
        }

        public string SubscribeEx(string ConnectionID)
        {
            return _office.SubscribeEx(ConnectionID);
        }
        #endregion

        #region IDisposable


        /// <summary>
        /// Virtual so derived classes can extend cleanup; repeated calls do nothing after the
        /// first.
        /// </summary>
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                if (_office != null)
                {
                    if (Marshal.IsComObject(_office))
                        Marshal.FinalReleaseComObject(_office);
                    _office = null;
                }
                _disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Each call creates a new provider; only the office it returns is kept.
        /// </summary>
        private static IVEMOffice GetVEMOffice()
        {
            // Activated by class id (the coclass of VEMOfficeServiceProvider is CLSID
            // C0A0CD88-6ED6-402C-B895-9284FA324BB4), then used through the provider interface.
            D7VEMLib.IVEMOfficeProvider provider = new D7VEMSERVICELib.VEMOfficeServiceProvider();
            return provider.GetVEMOffice(1, null);
        }
    }
}
