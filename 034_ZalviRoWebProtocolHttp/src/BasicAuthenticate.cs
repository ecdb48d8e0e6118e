/*
 * Handles HTTP Basic authentication. Authenticate decodes the base64 credentials from the header,
 * splits them at the first colon and checks them with a validator. When no validator was given to
 * the constructor, one is built on each call around the passed password provider, with IgnoreCase
 * copied across. UserName is recorded before validation, Password only after success, and Dispose
 * clears the password.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http
{
    [ComVisible(true)]
    [Guid("B074DA64-C359-4d54-948D-31C82D9B5C58")]
    public class BasicAuthenticate : IAuthenticate, IZalviRoWebProtocollHttpAuthenticate
       , IDisposable
    {
        private IValidateUsernamePassword iValidateUsernamePassword= null;
        protected string userName;
        protected string password;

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
            string[] vals= extractCredentials(iContextProps, authHeader);

            string username = vals[0];
            // The name is stored even if validation fails, so UserName reports the most recent
            // attempted user.
            userName= username;
            string password = vals[1];
            IValidateUsernamePassword localIValidateUsernamePassword = null;
            // A validator supplied to the constructor takes precedence; in that case the
            // iProvidePassword argument plays no part.
            if (iValidateUsernamePassword == null)
            {
                localIValidateUsernamePassword= new ValidateUsernamePasswordWithIProvidePassword(iProvidePassword)
                {
                    IgnoreCase= IgnoreCase
                };
            }
            else
            {
                localIValidateUsernamePassword = iValidateUsernamePassword;
            }
            bool ret= localIValidateUsernamePassword.Validate(username, password);
            if(ret)
            {
                // Only a validated password is stored, so after a failed attempt Password keeps
                // whatever value it had before.
                this.password = password;
            }
            return ret;
        }

        public string UserName
        {
            get
            {
                return userName;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
        }

        protected string[] extractCredentials(IContextProps iContextProps, string authHeader)
        {
            try
            {
                // remove Basic from the string, and do what you need to extract the credentials
                string s= authHeader.Substring(6).Trim();

                Encoding myEncoding;
                // The decoding depends on the Browser context property. Exactly "Chrome" selects
                // UTF-8; any other value selects ISO-8859-1, which maps each byte to one
                // character. A null property makes ToString throw, and the catch below turns that
                // into an HttpException.
                if ("Chrome" == iContextProps.GetProp((int)ContextPropsKeysEnum.Browser).ToString())
                {
                    myEncoding = Encoding.UTF8;
                }
                else
                {
                    myEncoding = Encoding.GetEncoding("iso-8859-1");
                }
                string data = myEncoding.GetString(Convert.FromBase64String(s));
                // Splitting at the first colon lets the password contain colons, so "u:a:b" gives
                // user "u" and password "a:b". If there is no colon, IndexOf returns -1 and
                // Substring throws.
                int offsetComa = data.IndexOf(':');

                return new string[] {data.Substring(0, offsetComa),
                                 data.Substring(offsetComa + 1)};
            }
            catch (Exception)
            {
                // A short header, invalid base64, a missing colon or a null browser property all
                // end up as this same HttpException, without the original exception attached.
                throw new HttpException("Invalid Authentication Header");
            }

        }
        #region IDisposable Members

        public void Dispose()
        {
            password = string.Empty;
        }

        #endregion
    }
}
