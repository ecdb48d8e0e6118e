/*
 * COM-visible holder of one Rights value that can be both read and replaced.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Permissions {
    [GuidAttribute("1640D6B1-2B6E-41D9-A707-A65E5176A3CA")]
    [ComVisible(true)]
    public interface IRights {
        Rights Rights {
            get;
            set;
        }
    }
}
