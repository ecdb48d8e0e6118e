/*
 * Holds a credentials type selector plus a Windows user name, password and domain.
 */
namespace ZalviRo.Web.Services.Client
{
    public class CredentialsInfo
    {
        public CredentialsTypeEnum CredentialsType { get; set; }
        public string WindowsUser { get; set; }
        public string WindowsPass { get; set; }
        public string WindowsDomain { get; set; }
    }
}
