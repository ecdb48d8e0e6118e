/*
 * Links a group within a company to a DDI alias and path, as a COM-visible record of four strings.
 * Each public property reads and writes its private auto-property without checks. Only the
 * four-argument constructor is declared, so every instance gets all four values when it is
 * created.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// ZalviRoGroupDDIPathLnk class
    /// </summary>
    [ComVisible(true), Guid("D262CCC4-8F83-4DDA-B688-63900C5BE8C9")]
    public class ZalviRoGroupDDIPathLnk : IZalviRoGroupDDIPathLnk
    {
	    /// <summary>
	    /// These are the backing stores, and null or empty values are kept as given.
	    /// </summary>
	    private string _Company{get;set;}
        private string _GroupID { get; set; }
        private string _DDIAlias { get; set; }
        private string _DDIPath { get; set; }

        /// <summary>
        /// Company
        /// </summary>
        public string Company { get { return _Company; } set { _Company = value; } }
        /// <summary>
        /// GroupID
        /// </summary>
        public string GroupID { get { return _GroupID; } set { _GroupID = value; } }
        /// <summary>
        /// DDIAlias
        /// </summary>
        public string DDIAlias { get { return _DDIAlias; } set { _DDIAlias = value; } }
        /// <summary>
        /// DDIPath
        /// </summary>
        public string DDIPath { get { return _DDIPath; } set { _DDIPath = value; } }

        /// <summary>
        /// ZalviRoGroupDDIPathLnk class constructor
        /// </summary>
        /// <param name="company"></param>
        /// <param name="groupID"></param>
        /// <param name="ddiAlias"></param>
        /// <param name="ddiPath"></param>
        public ZalviRoGroupDDIPathLnk(string company, string groupID, string ddiAlias, string ddiPath)
        {
            // The arguments are stored in the order they are passed, with no validation or
            // trimming.
            Company = company;
            GroupID = groupID;
            DDIAlias = ddiAlias;
            DDIPath = ddiPath;
        }
    }
}
