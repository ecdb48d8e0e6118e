/*
 * Builds the provider's authorization URL once, at construction, from the configured AuthUri and
 * client ID, asking for the code response type with the openid and profile scopes.
 */
using System.Web;
using System.Data.SqlClient;
using ZalviRo;
using ZalviRo.Core.Collections;
using ZalviroHelpers = ZalviRo.Core;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Exceptions;

namespace DVWEB.oauth2.WebServices
{
    public class OIDCInformation
    {
        public string AuthUri { get; set; }

        public OIDCInformation()
        {
            AuthUri = Global.OAuth2GlobalProperties.AuthUri + "?response_type=code&scope=openid profile&client_id=" + Global.OAuth2GlobalProperties.Client_ID;
        }
    }
}
