using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// CnDDDIPath class
    /// </summary>
    [ComVisible(true), Guid("00932B29-039D-4F41-A14A-6BDB99BEEF42")]
    public class CnDDDIPath : ICnDDDIPath
    {
	    /// <summary>
	    /// Private auto-properties store the values behind the public COM-visible properties.
	    /// </summary>
	    private string _Company{get;set;}
        private string _GroupName { get; set; }
        private string _DDIAlias { get; set; }
        private string _DDIPath { get; set; }

        /// <summary>
        /// Company
        /// </summary>
        public string Company { get { return _Company; } set { _Company = value; } }
        /// <summary>
        /// GroupName
        /// </summary>
        public string GroupName { get { return _GroupName; } set { _GroupName = value; } }
        /// <summary>
        /// DDIAlias
        /// </summary>
        public string DDIAlias { get { return _DDIAlias; } set { _DDIAlias = value; } }
        /// <summary>
        /// DDIPath
        /// </summary>
        public string DDIPath { get { return _DDIPath; } set { _DDIPath = value; } }

        /// <summary>
        /// CnDDDIPath class constructor
        /// </summary>
        /// <param name="company"></param>
        /// <param name="groupName"></param>
        /// <param name="ddiAlias"></param>
        /// <param name="ddiPath"></param>
        public CnDDDIPath(string company, string groupName, string ddiAlias, string ddiPath)
        {
            // The parameterless constructor below leaves all four strings null so a COM client can
            // create the object and fill it through the setters.
            Company = company;
            GroupName = groupName;
            DDIAlias = ddiAlias;
            DDIPath = ddiPath;
        }

        /// <summary>
        /// CnDDDIPath class constructor
        /// </summary>
        public CnDDDIPath()
        {
        }
    }
}
