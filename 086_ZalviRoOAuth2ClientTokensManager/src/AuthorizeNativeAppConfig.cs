/*
 * Holds the settings for one native-app authorization and saves them as JSON, which may be
 * encrypted, for AuthorizeNativeApp.LoadConfig to read back. The security protocol is kept as an
 * int, and SecurityProtocol casts to and from that same value. The window handle and the known
 * token data are excluded from JSON and are supplied at run time.
 */
using System;
using System.Runtime.InteropServices;
using ZalviRo.Core.Forms;
using ZalviRo.Newtonsoft.Json;
using ZalviRo.Core.Security.Principal;
using ZalviRo.OAuth2.Client.Common;
using ZalviRo.Security.Cryptography;
using Newtonsoft.Json;

namespace ZalviRo.OAuth2.Client.TokensManager
{
    [ComVisible(true)]
    [Guid("459DB129-BE8E-4522-83A0-265726245C25")]
    public class AuthorizeNativeAppConfig : IAuthorizeNativeAppConfig, IAuthorizeNativeAppConfigCOM
    {
        #region Public Properties

        /// <summary>
        /// Set by the caller at run time; it is never written to the config file.
        /// </summary>
        [JsonIgnore]
        public ITokenData KnownTokenData { get; set; }
        /// <summary>
        /// SecurityProtocol reads and writes this same value through a cast.
        /// </summary>
        public int SecurityProtocolType { get; set; }
        public System.Net.SecurityProtocolType SecurityProtocol
        {
            get
            {
                return (System.Net.SecurityProtocolType)SecurityProtocolType;
            }
            set
            {
                SecurityProtocolType = (int)value;
            }
        }
        public OAuth2ProviderType OAuth2ProviderType { get; set; }
        public string TenantId { get; set; }
        public string TokenDataKeyInTokenDataMap { get; set; }
        public string TokenEndpoint { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string ProxyAddress { get; set; }
        public string AuthorizeEndpoint { get; set; }
        public string Scopes { get; set; }
        public bool TryUseWebView2IfPossible { get; set; }
        [JsonIgnore]
        public long Hwnd { get; set; }
        [JsonIgnore]
        public object HwndStr
        {
            get
            {
                return Hwnd.ToString();
            }
            set
            {
                if ((value == null) || string.IsNullOrWhiteSpace(value as string))
                {
                    Hwnd = 0;
                }
                else
                {
                    Hwnd = long.Parse(value as string);
                }

                if (!Utilities.IsWindow(Hwnd))
                {
                    Hwnd = 0;
                }
            }
        }

        #endregion

        #region Public Methods

        public AuthorizeNativeAppConfig()
        {
            // New configs default to TLS 1.2 unless the caller overrides it.
            SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
        }

        public string ToJson(bool indented = false)
        {
            return JsonUtilities.ToJson(this, indented: indented);
        }

        /// <summary>
        /// Uses the same branch order as LoadConfig: protected data first, then the password, then
        /// plain text. The file can be read back only with the same options.
        /// </summary>
        public void SaveConfig(string filePath, bool useProtectedData = true, bool localMachine = true, string password = null)
        {
            var json = ToJson();
            string jsonSecure;
            if (useProtectedData)
            {
                // The encrypted text is written as it comes from Encrypt; LoadConfig passes the
                // file contents to Decrypt in the same form.
                IEncryptDecryptPassword encryptDecryptPassword = new EncryptDecryptPassword(localMachine ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);
                jsonSecure = encryptDecryptPassword.Encrypt(json);
            }
            else if (password != null)
            {
                var aesProvider = new AESProvider();
                aesProvider.Initialize(password, "un peu de sel");

                jsonSecure = aesProvider.Encrypt(json);
            }
            else
            {
                jsonSecure = json;
            }

            using (var writer = new System.IO.StreamWriter(filePath))
            {
                writer.WriteLine(jsonSecure);
            }
        }

        #endregion
    }
}
