/*
 * Wraps the COM office interface. The constructor activates the service by CLSID and keeps the
 * IVEMOffice it provides, and each IVEMOffice member forwards to that object. GetExportManager
 * enters a subscriber ID and wraps the returned COM manager in VemExportManager. Dispose releases
 * the COM object once and nulls the field, so any call after it throws NullReferenceException.
 */
using System;
using System.Runtime.InteropServices;

using D7VEMLib;

namespace ZalviRo.RENRINO.Vem.Client
{
    public class VemOffice : IVemOffice
    {
        private IVEMOffice _office = null;

        private bool _disposed = false;

        public VemOffice()
        {
            _office = GetVEMOffice();
        }

        /// <summary>
        /// Creates the export manager for the given subscriber.
        /// </summary>
        /// <param name="subscriberId">Subscriber identifier.</param>
        /// <returns>Interface for accessing export manager features.</returns>
        public IVemExportManager GetExportManager(string subscriberId)
        {
            // Enter is this class's own forwarder, so the subscriber ID reaches the COM office
            // unchanged.
            var office = Enter(subscriberId);

            var ret = new VemExportManager(office);
            return ret;
        }
        #region IVEMOffice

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

        public D7VEMLib.VEMExportManager Enter(string ID)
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

        #region Dispose logic
        
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                if (_office != null)
                {
                    // FinalReleaseComObject drops the runtime callable wrapper's reference count
                    // to zero, so the COM object is released even if other managed references
                    // share that wrapper, and those references can no longer be used.
                    Marshal.FinalReleaseComObject(_office);
                    _office = null;
                }

                _disposed = true;
            }
        }
        #endregion


        /// <summary>
        ///  Kreira VEM office servis preko COM-a i vraca njegov IVEMOffice interfejs.
        /// </summary>
        private static IVEMOffice GetVEMOffice()
        {
            // If no class is registered for this CLSID, GetTypeFromCLSID still returns a type, and
            // CreateInstance then throws.
            var type = Marshal.GetTypeFromCLSID(new Guid("C0A0CD88-6ED6-402C-B895-9284FA324BB4"));
            var inst = Activator.CreateInstance(type);
            // The direct cast throws InvalidCastException if the object is not that service type.
            // The as-cast below yields null instead, and the next call then throws
            // NullReferenceException.
            var officeResService = (D7VEMSERVICELib.VEMOfficeServiceProvider)inst;

            IVEMOfficeProvider officeRes = officeResService as IVEMOfficeProvider;
            // This client only ever passes flags 1 and a null extra VARIANT.
            var ret = officeRes.GetVEMOffice(1, null);
            return ret;
        }
    }


}
