using System.Runtime.InteropServices;

namespace ZalviRo.Interop
{
    /// <summary>
    /// Defines the IDVDateTime interface.
    /// </summary>
    [ComVisible(true)]
    public interface IDVDateTime
    {
        /// <summary>
        /// The value is passed straight to ZalviRoDateTimeParameter.IsDisplaySpecial.
        /// </summary>
        [ComVisible(true)]
        bool IsDisplaySpecial(string ToCheck);
    }
}
