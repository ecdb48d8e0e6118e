using System;
using System.Linq;
using System.Runtime.InteropServices;

using ZalviRo.RENRINO.Project;

namespace ZalviRo.Interop
{
    /// <summary>
    /// This class wraps functinality from <see cref="ZalviRo.RENRINO.Project.ZalviRoDateTimeParameter"/>.
    /// </summary>
    [ComVisible(true)]
    [Guid("176DF28C-8323-4862-ACA5-CBEB92160F3B")]
    public class DVDateTime : IDVDateTime
    {
        /// <summary>
        /// Wraps <see cref="ZalviRo.RENRINO.Project.ZalviRoDateTimeParameter.IsDisplaySpecial"/>.
        /// </summary>
        [ComVisible(true)]
        public bool IsDisplaySpecial(String ToCheck)
        {
            // Plain static pass-through; no state is kept on this COM object.
            return ZalviRoDateTimeParameter.IsDisplaySpecial(ToCheck);
        }
    }
}
