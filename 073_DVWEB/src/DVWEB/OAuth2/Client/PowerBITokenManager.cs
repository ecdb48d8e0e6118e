/*
 * Extends AzureTokenManager so that the Power BI refresh token is kept as the password of the
 * user's "Default Power BI" data source login. DoSerialize writes "rt:" plus the session's refresh
 * token, with the user read from the token as the login name. It updates the login when one
 * already exists and adds it otherwise. DoDeserialize reads the stored login, decrypts its third
 * tab-separated field, and puts the result into the session's token data. Both accept only an
 * HttpSessionState context, and they get the user and token data through Helper.
 */
using System;
using System.Web;
using System.Web.SessionState;
using ZalviRo.Core.Strings;
using ZalviRo.Driver.WCF;
using ZalviRo.Net;
using ZalviRo.OAuth2.Client.Common;
using ZalviRo.OAuth2.Client.TokensManager;
using DVBLL;
using DVBLL.PowerBI;

using startup = DVWEB.Global;

namespace DVWEB.oauth2.Client
{
    public class PowerBITokenManager : AzureTokenManager
    {
        /// <summary>
        /// This is the key given to ZalviRoCrypt when DoDeserialize decrypts the stored password.
        /// </summary>
        private static string _st_key2 = "<encryption-key>";

        private byte[] _entropy = new byte[32];

        public TokenData GetTokenDataFromSession(System.Web.UI.Page page)
        {
            return Helper.GetPowerBITokenDataFromSession(page);
        }

        public static string GetKeyFromSession(System.Web.UI.Page page)
        {
            return Helper.GetPowerBIKeyFromSession(page);
        }

        public static string GetKeyFromSession(HttpSessionState session)
        {
            return Helper.GetPowerBIKeyFromSession(session);
        }

        protected override bool DoSerialize<TContext>(TContext context, bool throwOnException = false)
        {
            // A null context and a non-session context both throw the same message.
            if (context == null)
            {
                throw new Exception("session is null");
            }

            if (!(context is HttpSessionState session))
            {
                throw new Exception("session is null");
            }

            try
            {
                string key = GetKeyFromSession(session);

                TokenData powerBITokenData = Helper.GetPowerBITokenDataFromSession(session);
                // Without a refresh token nothing is stored and false is returned; a null token
                // data fails inside the try, so it also yields false, or is rethrown when
                // throwOnException is set.
                if (string.IsNullOrWhiteSpace(powerBITokenData.RefreshToken))
                {
                    // nothing to do
                    return false;
                }

                // The user found in the token, not the DV user, becomes the login's user name; the
                // DV user owns the login.
                string ups = powerBITokenData.GetUserFromToken(false, true);
                DVUser dvuser = Helper.GetDVUserFromSession(session);

                string tmpstr1User = ups;

                // ReSharper disable once ConvertToConstant.Local
                string loginDs = "Default Power BI";
                // ReSharper disable once ConvertToConstant.Local
                string powerBILoginDs = "Default Power BI";

                // The "rt:" prefix is three characters; DoDeserialize applies SmartSubString(3) to
                // the decrypted value.
                string tmpstr1Pwd = "rt:" + powerBITokenData.RefreshToken;

                // Update is used when GetPowerBILogin already returns a value for the user, and
                // Add when it does not.
                if (IsPowerBILoginDefined(session))
                {
                    DVSecurity.UpdateDataSourceLogin(loginDs, dvuser.User, powerBILoginDs, dvuser.User, tmpstr1User,
                        tmpstr1Pwd);
                }
                else
                {
                    DVSecurity.AddDataSourceLogin(loginDs, dvuser.User, tmpstr1User, tmpstr1Pwd);
                }

                return true;
            }
            catch (Exception)
            {
                if (throwOnException)
                {
                    throw;
                }

                return false;
            }
        }

        /// <summary>
        /// Unlike DoSerialize, there is no try here, so lookup or decryption errors reach the
        /// caller; false means nothing usable is stored.
        /// </summary>
        protected override bool DoDeserialize<TContext>(TContext context)
        {
            if (context == null)
            {
                throw new Exception("session is null");
            }

            if (!(context is HttpSessionState session))
            {
                throw new Exception("session is null");
            }

            string key = GetKeyFromSession(session);

            TokenData powerBITokenData = Helper.GetPowerBITokenDataFromSession(session);
            if (powerBITokenData == null)
            {
                throw new Exception("tokenData is null");
            }

            DVUser dvuser = Helper.GetDVUserFromSession(session);

            // Look for a stored refresh_token FIRST
            if (!IsPowerBILoginDefined(session))
            {
                return false;
            }

            string strRT = DVSecurity.GetPowerBILogin(dvuser.User);

            if (string.IsNullOrWhiteSpace(strRT))
            {
                return false;
            }

            // A stored value like "a\tb\tENC" splits into three fields, and "ENC" is the encrypted
            // password; fewer than three fields count as nothing stored.
            string[] splitted = strRT.Split('\t');
            if (splitted.Length < 3)
            {
                return false;
            }

            var cp = new ZalviRoCrypt();
            cp.SetKey(_st_key2, ZalviRo.Driver.WCF.EncryptMode.RijndaelManaged);

            strRT = cp.DecryptString(splitted[2]);
            strRT = strRT.SmartSubString(3);
            powerBITokenData.RefreshToken = strRT;

            return true;
        }

        private bool IsPowerBILoginDefined(System.Web.UI.Page page)
        {
            string rt = DVSecurity.GetPowerBILogin(DWState.GetDVUser(page, false).User);
            return rt != null;
        }

        /// <summary>
        /// The session overload also returns false when the session has no DV user or its name is
        /// blank, before DVSecurity is asked.
        /// </summary>
        private bool IsPowerBILoginDefined(HttpSessionState session)
        {
            DVUser dvUser = Helper.GetDVUserFromSession(session);
            return dvUser != null && !string.IsNullOrWhiteSpace(dvUser.User)
                && DVSecurity.GetPowerBILogin(dvUser.User) != null;
        }
    }
}
