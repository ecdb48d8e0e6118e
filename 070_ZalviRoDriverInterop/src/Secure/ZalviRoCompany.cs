/*
 * Holds one company record, a name and an active flag, in a COM-visible serializable object. The
 * companies connector creates one for each service result and returns them to COM callers as
 * IZalviRoCompany.
 */
using System;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// COM clients know this class by this GUID, so changing it makes it a different class to them.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("4C2E64E6-26E2-4A1F-97EB-B399EAB8A8D9")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    /// <summary>
    /// Implements IZalviRoCompany
    /// </summary>
    [Serializable]
    public class ZalviRoCompany : IZalviRoCompany
    {
        #region IZalviRoCompany Members

        private string _CompanyName;

        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        private bool _IsActive;

        public bool IsActive
        {
            get { return _IsActive; }
            set { _IsActive = value; }
        }

        /// <summary>
        /// Constructor with default values
        /// </summary>
        /// <param name="companyName"></param>
        /// <param name="isActive"></param>
        public ZalviRoCompany(string companyName, bool isActive)
        {
            // Values are stored as given through the setters; a null name is kept.
            CompanyName = companyName;
            IsActive = isActive;
        }
        #endregion
    }
}
