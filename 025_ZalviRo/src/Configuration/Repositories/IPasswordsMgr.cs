/*
 * Declares storing a SecureString password in exchange for an opaque string, and getting a
 * SecureString back from that string.
 */
namespace ZalviRo.Configuration.Repositories
{
    public interface IPasswordsMgr
    {
        string SetPassword(System.Security.SecureString pwd);
        System.Security.SecureString GetPassword(string opaque);
    }
} // namespace ZalviRo.Configuration.Repositories
