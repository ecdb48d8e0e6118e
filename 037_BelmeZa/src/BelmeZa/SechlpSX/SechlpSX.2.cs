/*
 * Checks a user and password against a configured data source through a COM helper created by
 * class ID, and exposes a lazily created helper object through Proxy.
 */
using System;
using SECHLPSXLib;
using ZalviRo.Web.Protocol.Http;

namespace BelmeZa.SechlpSX
{
    public class SechlpSX
    {
             ZalviRo.Secure.ProdData.IsechlpSXHelpers __isechlpSXHelpers = null;
        public ZalviRo.Secure.ProdData.IsechlpSXHelpers Proxy {
            get
            {
                return (_isechlpSXHelpers);
            }
            set { _isechlpSXHelpers = value; }
        }
        ZalviRo.Secure.ProdData.IsechlpSXHelpers _isechlpSXHelpers
        {
            get
            {
                // The first read creates a default sechlpSXHelpers; assigning null through Proxy
                // makes the next read create a fresh one.
                if (__isechlpSXHelpers == null)
                    __isechlpSXHelpers = new ZalviRo.Secure.ProdData.sechlpSXHelpers();
                return (__isechlpSXHelpers);
            }
            set { __isechlpSXHelpers = value; }
        }

        public static bool CheckUidAndPwdWithDataSource(int delay, string configurationName, string uid, string pwd)
        {
            try
            {


                // The object is late-bound through dynamic, so the call is resolved at run time; a
                // nonzero result means valid, and any exception, including failure to create the
                // COM object, gives false.
                dynamic SecureHelper = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("CC93A902-59FE-11D3-87CC-0000B45E9E36")));
                int retVal = SecureHelper.CheckUidAndPwdWithDataSource(delay, configurationName, uid, pwd);

                return retVal != 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
