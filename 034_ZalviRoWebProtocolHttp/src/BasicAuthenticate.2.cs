/*
 * Checks HTTP Basic credentials. The header is Base64-decoded into a username and password, which
 * are then checked by an injected IValidateUsernamePassword or, when none was given, by one built
 * around the caller's password provider. The username is recorded on every attempt and the
 * password only after success; Dispose resets the password.
 */
using System;

using System.Web;
using System.Text;
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http
{
    [Guid("B074DA64-C359-4d54-948D-31C82D9B5C58")]
    [ComVisible(true)]
    public class BasicAuthenticate : IAuthenticate
    {
        IValidateUsernamePassword iValidateUsernamePassword = null;   

        public bool IgnoreCase { get; set; }

        public BasicAuthenticate()
        {
        }

        public BasicAuthenticate(IValidateUsernamePassword iValidateUsernamePassword)
        {
            this.iValidateUsernamePassword = iValidateUsernamePassword;
        }

        public bool Authenticate(IContextProps iContextProps, string authHeader, IProvidePassword iProvidePassword)
        {
            string[] creds = extractCredentials(iContextProps, authHeader);
            string username = creds[0];
            // Set even when validation later fails, so UserName reflects the last attempt.
            userName = username;

            string password = creds[1];
            IValidateUsernamePassword ivup;
            if (iValidateUsernamePassword == null)
            {
                // Built on each call so it uses this call's provider and the current IgnoreCase
                // value.
                ivup = new ValidateUsernamePasswordWithIProvidePassword(iProvidePassword) { IgnoreCase = this.IgnoreCase };

            }
            else
            {
                ivup = iValidateUsernamePassword;
            }

            var res = ivup.Validate(username, password);
            if (res) { this.password = password; } //store password for api to be used with token based requests

            return res;

        }

        protected string userName = null;
        public string UserName { get { return userName; } }

        protected string password = null;
        /// <summary>
        /// Returns the authenticated password. Param IProvidePassword must not return null.
        /// </summary>
        public string Password { get { return password; } }

        protected string[] extractCredentials(IContextProps iContextProps, string authHeader)
        {
            try
            {
                // Skips the six-character scheme prefix "Basic " before decoding.
                var val = authHeader.Substring(6).Trim();
                Encoding encoding;
                // Only a browser value of exactly "Chrome" decodes as UTF-8; any other value,
                // including IE, decodes as ISO-8859-1.
                if ("Chrome" == iContextProps.GetProp((int)ContextPropsKeysEnum.Browser).ToString())
                {
                    encoding = Encoding.UTF8; 
                }
                else {
                    encoding = Encoding.GetEncoding("iso-8859-1"); 
                }
                string userAndPass = encoding.GetString(Convert.FromBase64String(val));
                var index = userAndPass.IndexOf(':');

                // Splits at the first colon, so "a:b:c" gives user "a" and password "b:c"; with no
                // colon, Substring(0, -1) throws and becomes the HttpException below.
                return new string[] { userAndPass.Substring(0, index), userAndPass.Substring(index + 1) };
            }
            catch (Exception dontcare)
            {
                // A null or short header, bad Base64, a null browser property or a missing colon
                // all surface as this single HttpException.
                throw new HttpException("Invalid Authentication Header");
            }
        }


        public void Dispose()
        {
            password = String.Empty;
        }
    }
}
