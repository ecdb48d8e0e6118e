/*
 * Credential kinds by number. Default and None share value 0, so they compare equal.
 */
namespace ZalviRo.Web.Services.Client
{
  public enum CredentialsTypeEnum
  {
    Default = 0,
    None = 0,
    Windows = 1,
    WindowsLogin = 2,
    Amazon = 3,
    Obsalia = 4,
    Login = 5,
    M3 = 6,
    /// <summary>
    /// http://en.wikipedia.org/wiki/WS-Security#Username_token_profile
    /// </summary>
    wsse_UsernameTokenPasswordText = 7,
  }
}
