/*
 * A COM-visible link record that ties a group of a company to one menu, which it identifies by an
 * integer id. Its only constructor takes all three values and assigns them through the setters,
 * and the properties stay settable afterwards with no checks.
 */
using System;

using Microsoft.Win32;


namespace ZalviRo.Driver.Interop.Secure
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("DB7C0AF5-AF76-46D2-81EF-F39117D4F775")]
    public class ZalviRoGroupMenuLnk : IZalviRoGroupMenuLnk
    {
        #region Private fields
        string _Company;
        string _GroupID;
        int _MenuID;
        #endregion

        #region Public
        public string Company
        {
            get { return _Company; }
            set { _Company = value; }
        }
        public string GroupID
        {
            get { return _GroupID; }
            set { _GroupID = value; }
        }
        public int MenuID
        {
            get { return _MenuID; }
            set { _MenuID = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// No parameterless constructor is declared, so every instance is built from code that
        /// supplies all three values.
        /// </summary>
        public ZalviRoGroupMenuLnk(string company, string groupID, int menuID)
        {
            this.Company = company;
            this.GroupID = groupID;
            this.MenuID = menuID;
        }
        #endregion
    }
}
