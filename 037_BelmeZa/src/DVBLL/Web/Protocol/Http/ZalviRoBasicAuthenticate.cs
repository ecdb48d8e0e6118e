/*
 * Basic authentication that validates credentials through a shared static login cache.
 * Authenticate extracts the user and password from the header. It then picks a data-source check
 * when DataSourceForWebLogin is set, or otherwise a header-based COM helper check. Credentials are
 * stored on success, and any exception yields false.
 */
using ZalviRo.Core.Win32;
using ZalviRo.Web.Protocol.Http;
using SECHLPSXLib;
using System;
using System.Web;

namespace DVBLL.Web.Protocol.Http
{
    class ZalviRoBasicAuthenticate : BasicAuthenticate, IZalviRoWebProtocollHttpAuthenticate
    {
        /// <summary>
        /// Seconds a successful login stays cached. The value is passed to the cache helper on each
        /// call.
        /// </summary>
        private int cacheTimeoutInSeconds = 300;

        public int CacheTimeoutInSeconds
        {
            get { return this.cacheTimeoutInSeconds; }
            set { this.cacheTimeoutInSeconds = value; }
        }

        /// <summary>
        /// When not blank, this value switches validation to the data-source check.
        /// </summary>
        internal string DataSourceForWebLogin
        {
            get;
            set;
        }

        public ZalviRoBasicAuthenticate()
        {
        }

        public ZalviRoBasicAuthenticate(IValidateUsernamePassword iValidateUsernamePassword) : base(iValidateUsernamePassword)
        {
        }

        class ValidateUsernamePasswordWithDataSource : IValidateUsernamePassword
        {
            string dataSource;

            public ValidateUsernamePasswordWithDataSource(string dataSource)
            {
                this.dataSource = dataSource;
            }

            public bool Validate(string username, string password)
            {
                Kernel.OutputDebugString("Using DVMiscTools.CheckUidAndPwdWithDataSource to validate user/password combination for user [" + username + "]" + Environment.NewLine);

                // Checks the username and password directly against the data source given to the
                // constructor.
                return BelmeZa.SechlpSX.SechlpSX.CheckUidAndPwdWithDataSource(30000, dataSource, username, password);
            }
        }

        class ValidateUsernamePasswordWithSechlpSX : IValidateUsernamePassword
        {
            IContextProps iContextProps;

            string authHeader;

            public ValidateUsernamePasswordWithSechlpSX(IContextProps iContextProps, string authHeader)
            {
                this.iContextProps = iContextProps;

                this.authHeader = authHeader;
            }

            public bool Validate(string username, string password)
            {
                Kernel.OutputDebugString("Using SECHLPSXLib.D7BasicAuthenticate.ID7AuthenticateHlp to validate user/password combination for user [" + username + "]" + Environment.NewLine);

                // Ignores the username and password passed in and works from the raw header kept
                // at construction.
                return (new D7BasicAuthenticate() as ID7AuthenticateHlp).Authenticate(iContextProps, authHeader);
            }
        }

        /// <summary>
        /// Static, so all instances in the process share cached logins.
        /// </summary>
        internal static LoginsCache cache = new LoginsCache();

        public bool Authenticate(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword)
        {
            HttpContext current = HttpContext.Current;

            try
            {
                string[] credentials = this.extractCredentials(iContextProps, authHeader);

                string username = credentials[0];

                string password = credentials[1];

                credentials[1] = String.Empty; // "clean" password...


                IValidateUsernamePassword iValidateUsernamePassword;

                if (!String.IsNullOrWhiteSpace(DataSourceForWebLogin))
                {
                    iValidateUsernamePassword = new ValidateUsernamePasswordWithDataSource(DataSourceForWebLogin);
                }
                else
                {
                    iValidateUsernamePassword = new ValidateUsernamePasswordWithSechlpSX(iContextProps, authHeader);
                }

                // Validation goes through a helper built over the shared cache, which also
                // receives the timeout.
                bool result = new LoginCacheValidateLoginHelper(cache).Authenticate(iValidateUsernamePassword, username, password, this.CacheTimeoutInSeconds);

                if (result)
                {
                    // userName and password are set only on success, so a failed attempt leaves
                    // earlier values untouched.
                    this.userName = username;

                    this.password = password;
                }

                // "clean" password...
                password = String.Empty;


                return result;
            }
            catch (Exception)
            {
                // Any error during extraction or validation reports failure instead of throwing.
                return false;
            }
        }
    }
}
