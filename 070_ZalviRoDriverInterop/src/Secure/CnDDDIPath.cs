/*
 * A COM-visible record of four settable strings: company, group name, alias and path, exposed
 * through ICnDDDIPath with no checks on any value. The four-argument constructor assigns each
 * value through its setter, and the empty constructor leaves every field null for a COM client to
 * fill in later.
 */
using System;

using Microsoft.Win32;


namespace ZalviRo.Driver.Interop.Secure
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The fixed Guid is the class identity COM clients bind to, so changing it breaks existing
    /// registrations.
    /// </summary>
    [ComVisible(true)]
    [Guid("00932B29-039D-4F41-A14A-6BDB99BEEF42")]
    public class CnDDDIPath : ICnDDDIPath
    {
        #region Private fields
        string _Company;
        string _GroupName;
        string _DDIAlias;
        string _DDIPath;
        #endregion

        #region Public
        public string Company
        {
            get { return _Company; }
            set { _Company = value; }
        }
        public string GroupName
        {
            get { return _GroupName; }
            set { _GroupName = value; }
        }
        public string DDIAlias
        {
            get { return _DDIAlias; }
            set { _DDIAlias = value; }
        }
        public string DDIPath
        {
            get { return _DDIPath; }
            set { _DDIPath = value; }
        }
        #endregion

        #region Constructor
        public CnDDDIPath(string company, string groupName, string ddiAlias, string ddiPath)
        {
            this.Company = company;
            this.GroupName = groupName;
            this.DDIAlias = ddiAlias;
            this.DDIPath = ddiPath;
        }
        public CnDDDIPath()
        {
        }
        #endregion
    }
}
