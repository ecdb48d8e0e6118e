/*
 * Default array-size provider.
 */
using ZalviRo.Web.Services;

namespace ZalviRo.Web.Services.Client
{
    public class IGetDefaultArraySizeDefaultImpl: IGetDefaultArraySize
    {
        #region IGetDefaultArraySize Members

        /// <summary>
        /// Ignores the method information and always returns Common.DefaultArraySize, which is 2.
        /// </summary>
        public int GetDefaultArraySize(IOneMethodInfo omi)
        {
            return Common.DefaultArraySize;
        }

        #endregion
    }
}
