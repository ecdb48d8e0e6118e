/*
 * COM-visible class with two jobs: forcing a garbage collection and answering internal information
 * requests. Requests are dispatched through a static table that maps InternalInformationIndex to a
 * handler, and an index with no entry throws NotImplementedException. The one table entry handles
 * ZalviRoUserPassword. It gets the user's password from the helper object and checks the request
 * id and secret with the callback web service. It sends the password to that service only when the
 * check passes, and always wipes the local copy afterwards.
 */
using System;
using System.Collections.Generic;
using sX = SECHLPSXLib;
using System.Runtime.InteropServices;
using System.Security.Principal;
using ZalviRo.Secure.ProdData.Caching;
using ZalviRo.Secure.ProdData.ZalviRoUserPasswordCallbackWS;
using ZalviRo.Core.Strings;

namespace ZalviRo.Secure.ProdData
{
    [Guid("4FD866F8-804A-4220-9A56-262960A18BAA")]
    [ComDefaultInterface(typeof(IProdDataInternal))]
    [ComVisible(true)]
    public class ProdDataInternal : IProdDataInternal
    {
        public void Collect(int maxGeneration, GCCollectionMode mode)
        {
            // A negative generation means all generations. For example, -1 becomes
            // GC.MaxGeneration.
            if (maxGeneration < 0)
            {
                maxGeneration = GC.MaxGeneration;
            }

            GC.Collect(maxGeneration, (System.GCCollectionMode)mode);
        }

        public object RequestInternalInformation(InternalInformationIndex internalInformationIndex, string requestId, string secret, object inputData, object helperObj, int flags, object extra)
        {
            Func<string, string, object, object, int, object, object> func;
            // The handler receives the remaining arguments unchanged, and its return value becomes
            // the result.
            if (!_mapIndexToFuncs.TryGetValue(internalInformationIndex, out func))
            {
                throw new NotImplementedException("There is not implementation for the request information (" + internalInformationIndex.ToString() + ") in ProdDataInternal.GetInternalInformation().");
            }

            return func(requestId, secret, inputData, helperObj, flags, extra);
        }
        

        /// <summary>
        /// Static table shared by all instances. Each handler takes the request id, secret, input
        /// data, helper object, flags and extra, in that order.
        /// </summary>
        private static Dictionary<InternalInformationIndex, Func<string, string, object, object, int, object, object>> _mapIndexToFuncs = new Dictionary<InternalInformationIndex, Func<string, string, object, object, int, object, object>>
        {
            {
                InternalInformationIndex.ZalviRoUserPassword,
                (requestId, secret, inputData, helperObj, flags, extra) =>
                {
                    string pass = null;

                    try
                    {
                        // inputData is expected to be the user name string and helperObj an
                        // IProvidePassword. The 0 and null arguments are passed as written.
                        string user = inputData as string;
                        pass = (helperObj as IProvidePassword).GetPassword(user, 0, null);

                        SechlpSXZalviRoUserPasswordCallbackWS webservice = new SechlpSXZalviRoUserPasswordCallbackWS();
                        // Keeps the URL the constructor read from settings; this address is used
                        // only when none is configured.
                        if (string.IsNullOrEmpty(webservice.Url))
                        {
                            webservice.Url = "http://localhost/dvweb/OAuth2/WebServices/SechlpSXZalviRoUserPasswordCallbackWS.asmx";
                        }

                        // The secret is checked before anything is sent. On success the password
                        // goes to the service and the handler returns true. Otherwise it returns
                        // false without sending.
                        bool valid = webservice.ValidateSecret(requestId, secret);
                        if(valid)
                        {
                            webservice.GivePassword(requestId, pass);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (System.Exception )
                    {
                        // Rethrows with the original stack trace, after the finally block has run.
                        throw;
                    }
                    finally 
                    {
                        // important: we must always wipe the password from our memory, whatever happened in our function call
                        if (pass != null)
                        {
                            pass.Wipe();
                        }
                    }
                }
            }
        };

    }

}
