/*
 * Checks HTTP Basic credentials, either against a configured data source or by passing the whole
 * Authorization header to the server's basic-authentication COM helper. Authenticate extracts the
 * user and password with the base class and picks the validator from DataSourceForWebLogin.
 * LoginCacheValidateLoginHelper then consults the shared LoginsCache before validating. On success
 * the user and password are kept in the base class fields, and any exception gives false.
 */
using System;

using ZalviRo.Web.Protocol.Http;
using ZalviRo.Secure.UserManagement;

using ZalviRo.Core.Collections.Generic;

using System.Web;
using ZalviRo.Core.Win32;
using ZalviRo.Configuration.Common;
using SECHLPSXLib;

namespace DVBLL.Web.Protocol.Http
{
    class ZalviRoBasicAuthenticate : BasicAuthenticate, IAuthenticate, IZalviRoWebProtocollHttpAuthenticate
    {
        /// <summary>
        /// Lifetime in seconds handed to the login cache helper on each check; 300 is five minutes.
        /// </summary>
        int cacheTimeoutInSeconds = 300;
        public int CacheTimeoutInSeconds { get { return cacheTimeoutInSeconds; } set { cacheTimeoutInSeconds = value; } }


        /// <summary>
        /// When this holds non-blank text, logins are checked against this data source and not
        /// through the COM helper.
        /// </summary>
        internal string DataSourceForWebLogin { get; set; }

        public ZalviRoBasicAuthenticate()
        {

        }
        public ZalviRoBasicAuthenticate(IValidateUsernamePassword iValidateUsernamePassword)
            : base(iValidateUsernamePassword)
        {
   
        }
        private class ValidateUsernamePasswordWithDataSource : IValidateUsernamePassword
        {
            string dataSource = null;
            public ValidateUsernamePasswordWithDataSource(string dataSource)
            {
                this.dataSource = dataSource;
            }
            public bool Validate(string username, string password)
            {
                Kernel.OutputDebugString("Using DVMiscTools.CheckUidAndPwdWithDataSource to validate user/password combination for user [" + username + "]" + Environment.NewLine);
                // 30000 is passed on as the delay argument of the data source check; a false
                // result and a failure inside the check both give false.
                return (BelmeZa.SechlpSX.SechlpSX.CheckUidAndPwdWithDataSource(30000, dataSource, username, password));
            }
        }

        private class ValidateUsernamePasswordWithSechlpSX : IValidateUsernamePassword
        {
            IContextProps iContextProps;
            string authHeader;

            public ValidateUsernamePasswordWithSechlpSX(IContextProps iContextProps, string authHeader)
            {
                this.iContextProps = iContextProps;
                this.authHeader = authHeader;
            }
            /// <summary>
            /// The username and password arguments appear only in the trace line; the COM helper
            /// reads the credentials from the original authHeader and context.
            /// </summary>
            public bool Validate(string username, string password)
            {
                Kernel.OutputDebugString("Using SECHLPSXLib.D7BasicAuthenticate.ID7AuthenticateHlp to validate user/password combination for user [" + username + "]" + Environment.NewLine);

                // the server's COM class; under Mono, which has no COM (creating one aborts it), its stand-in (stubs/SECHLPSXLib)
                dynamic SecureHelper = Type.GetType("Mono.Runtime") != null ? new D7BasicAuthenticate() : Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("74ED4CA3-FBB6-4DB9-84DE-75CFB939E58A")));
                // as yields null if the object lacks ID7AuthenticateHlp; the call below then
                // throws, which Authenticate turns into false.
                ID7AuthenticateHlp d7AuthenticateHlp = SecureHelper as ID7AuthenticateHlp;

                return (d7AuthenticateHlp.Authenticate(iContextProps, authHeader));
            }
        }

        /// <summary>
        /// Static, so every instance and request shares one cache of validated logins.
        /// </summary>
        internal static LoginsCache cache = new LoginsCache();

        public bool Authenticate(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword)
        {
            HttpContext context = HttpContext.Current;
            try
            {

                string[] credentials = base.extractCredentials(iContextProps, authHeader);
                string username = credentials[0];
                string password = credentials[1];
                // The password is copied out before its slot is blanked, so the returned array no
                // longer holds it.
                credentials[1] = string.Empty;

                IValidateUsernamePassword iValidateUsernamePassword;

                if (!string.IsNullOrWhiteSpace(DataSourceForWebLogin))
                    iValidateUsernamePassword = new ValidateUsernamePasswordWithDataSource(DataSourceForWebLogin);
                else
                    iValidateUsernamePassword = new ValidateUsernamePasswordWithSechlpSX(iContextProps, authHeader);

                LoginCacheValidateLoginHelper helper = new LoginCacheValidateLoginHelper(cache);
                // The result may come from the cache for up to CacheTimeoutInSeconds without
                // calling the validator.
                bool authenticated = helper.Authenticate(iValidateUsernamePassword, username, password, CacheTimeoutInSeconds);
                if (authenticated)
                {
                    userName = username;
                    this.password = password;
                }
                password = string.Empty;

                return authenticated;

            }
            catch (Exception)
            {

                return false;
            }

        }

    }
}
