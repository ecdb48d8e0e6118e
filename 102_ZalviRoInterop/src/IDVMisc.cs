/*
 * Declares the COM-visible contract for DVMisc. DVMisc.GetMimeType is not part of it.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Interop
{
    /// <summary>
    /// Defines the IDVMisc interface for miscellaneous PSI.
    /// </summary>
    [ComVisible(true)]
    public interface IDVMisc
    {
        /// <summary>
        /// Returns -1 when the key is absent or any step throws, including an unparsable value.
        /// </summary>
        [ComVisible(true)]
        int GetUseNTUserForWebLogin();
        [ComVisible(true)]
        string ToLowerInvariant(string s);
        [ComVisible(true)]
        int LocalNameToLCID(string s);
        [ComVisible(true)]
        string LCIDToLocalName(int lcid);
        [ComVisible(true)]
        string AddTags(string s);
        [ComVisible(true)]
        string TrimTags(string s);
    }
}
