/*
 * Supplies the service type, a ready-to-call SOAP client instance and the service assembly, all
 * taken from the OneServiceDescription held since construction.
 */
using System;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using ZalviRo.dordelix;

namespace ZalviRo.Web.Services.Client
{
    internal class IGetServiceTypeAndObjDefaultImpl : IGetServiceTypeAndObj
    {
        private OneServiceDescription osd;
        public IGetServiceTypeAndObjDefaultImpl(OneServiceDescription osd)
        {
            this.osd = osd;
        }
        #region IGetServiceTypeAndObj Members

        public Type GetServiceType()
        {
            return osd.ServiceType;
        }

        /// <summary>
        /// Builds the client with its parameterless constructor and sets SOAP 1.2 when the protocol
        /// name is "soap12" in any letter case.
        /// </summary>
        public Object CreateServiceObjInstance()
        {
            Object o = null;
            SoapHttpClientProtocol p = null;
            try
            {
                o = Helper.InvokeConstructor(GetServiceType());
                p = (SoapHttpClientProtocol)o;
                if (osd.ProtocolName.ToLower() == "soap12")
                {
                    p.SoapVersion = SoapProtocolVersion.Soap12;
                }
            }
            catch (Exception)
            {
                throw;
            }
            // The invoke URL is refreshed first so that the value copied into the client is
            // current.
            osd.UpdateUrlInvoke();
            p.Url = osd.UrlInvoke;
            // Timeout is held in seconds and the client expects milliseconds, so 30 becomes 30000;
            // zero or negative leaves the client default.
            if (osd.Timeout > 0)
            {
                p.Timeout = osd.Timeout * 1000;
            }
            return o;
        }

        public System.Reflection.Assembly Assembly
        {
            get { return osd.Assembly; }
        }

        #endregion
    }
}
