using System.Web.Services.Protocols;
using System.Xml;

namespace ZalviRo.Web.Services.Protocols.wsse.UsernameToken.PasswordText
{
    /// <summary>
    /// WS-Security header with a UsernameToken whose password is sent as plain text
    /// (wsse:Security/wsse:UsernameToken[@wsu:Id]/wsse:Username, wsse:Password of type PasswordText).
    /// </summary>
    public class UpdateUnknownSoapHeaders : IUpdateUnknownSoapHeaders
    {
        private const string WSSE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string WSU = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string PASSWORD_TEXT = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText";

        public string User { get; set; }
        public string Password { get; set; }
        public string TokenId { get; set; }

        public UpdateUnknownSoapHeaders(string user, string password, string tokenId)
        {
            User = user;
            Password = password;
            TokenId = tokenId;
        }

        SoapUnknownHeader[] IUpdateUnknownSoapHeaders.Update()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement security = doc.CreateElement("wsse", "Security", WSSE);
            XmlElement token = doc.CreateElement("wsse", "UsernameToken", WSSE);
            token.SetAttribute("Id", WSU, TokenId);
            XmlElement user = doc.CreateElement("wsse", "Username", WSSE);
            user.InnerText = User;
            XmlElement password = doc.CreateElement("wsse", "Password", WSSE);
            password.SetAttribute("Type", PASSWORD_TEXT);
            password.InnerText = Password;
            token.AppendChild(user);
            token.AppendChild(password);
            security.AppendChild(token);
            return new SoapUnknownHeader[] { new SoapUnknownHeader() { Element = security } };
        }
    }
}
