/*
 * Passes a password to a waiting request in two steps. ValidateSecret checks a request id and
 * secret against the known request table: a match marks the id as validated, and a mismatch
 * signals the request's NotAcceptedEvent. GivePassword then uses up that validation once and, if
 * the request is still known, stores the password and signals AcceptedEvent. The web service
 * forwards to static state shared by all requests. This code only reads the known request table
 * and never adds to it; the table is exposed through GetKnownReqIds and KnownReqIds.
 */
using System.Collections.Concurrent;
using System.Web.Services;
using ZalviRo.Core;
using DVBLL.OAuth2;

namespace DVWEB.oauth2.WebServices
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SechlpSXZalviRoUserPasswordCallbackWS : System.Web.Services.WebService
    {
        [WebMethod]
        public bool ValidateSecret(string reqId, string secret)
        {
            return StaticSechlpSXZalviRoUserPasswordCallbackWS.ValidateSecret(reqId, secret);
        }

        [WebMethod]
        public void GivePassword(string reqId, string password)
        {
            StaticSechlpSXZalviRoUserPasswordCallbackWS.GivePassword(reqId, password);
        }
    }

    /// <summary>
    /// This class simulates a true static class
    /// the class is not static for improved API compatibility
    /// </summary>
    public class StaticSechlpSXZalviRoUserPasswordCallbackWS : ISechlpSXZalviRoUserPasswordCallbackWS
    {
        /// <summary>
        /// Created once by the static constructor, so GetInstance returns the same object every
        /// time.
        /// </summary>
        private static StaticSechlpSXZalviRoUserPasswordCallbackWS _instance;
        private static ConcurrentDictionary<string, GetPwdRequestData> _knownReqIds;
        /// <summary>
        /// An id is added only when its secret was accepted, and GivePassword removes it.
        /// </summary>
        private static ConcurrentDictionary<string, bool> _validatedReqIds = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Initializes all the static fields
        /// </summary>
        static StaticSechlpSXZalviRoUserPasswordCallbackWS()
        {
            _knownReqIds = new ConcurrentDictionary<string, GetPwdRequestData>();
            _instance = new StaticSechlpSXZalviRoUserPasswordCallbackWS();
        }

        public static StaticSechlpSXZalviRoUserPasswordCallbackWS GetInstance()
        {
            return _instance;
        }

        public ConcurrentDictionary<string, GetPwdRequestData> GetKnownReqIds()
        {
            return KnownReqIds;
        }

        internal static ConcurrentDictionary<string, GetPwdRequestData> KnownReqIds => _knownReqIds;

        internal static bool ValidateSecret(string reqId, string secret)
        {
            GetPwdRequestData getPwdRequestData;
            // An unknown id returns false without signalling any event.
            bool found = _knownReqIds.TryGetValue(reqId, out getPwdRequestData);
            if (!found)
            {
                return false;
            }

            bool accepted = secret == getPwdRequestData.Secret;
            if (!accepted)
            {
                // A wrong secret signals the request but leaves it in the table, so a later call
                // with the right secret can still validate it.
                getPwdRequestData.NotAcceptedEvent.Set();
            }
            else
            {
                _validatedReqIds[reqId] = true;
            }

            return accepted;
        }

        internal static void GivePassword(string reqId, string password)
        {
            GetPwdRequestData getPwdRequestData;
            bool validated;
            // TryRemove uses up the validation: a second GivePassword for the same id does nothing
            // unless ValidateSecret accepts it again.
            if (!_validatedReqIds.TryRemove(reqId, out validated))
            {
                return;
            }
            // If the request was validated but is no longer known, the password is dropped and the
            // validation is still used up.
            if (_knownReqIds.TryGetValue(reqId, out getPwdRequestData))
            {
                getPwdRequestData.Password = password;
                getPwdRequestData.AcceptedEvent.Set();
            }
        }
    }
}
