using ZalviRo.Driver.Interop.Secure;

namespace DVBLL
{
    // The release of a signed-out user's locks; the rest of DVSecure (the security administration)
    // is the other part of this partial class, in DVBLL/DVSecure.cs.
    public partial class DVSecure
    {
        /// <summary>Releases every lock the user holds on the security database and the web menus.</summary>
        public static void RemoveAllLocksForUser(string user)
        {
            using (var secure = new ZalviroSecureManagement())
            {
                secure.InitConnection(user, null);
                secure.RemoveAllLocksForUser(user);
            }
        }
    }
}
