/*
 * Stores one link between a group and a DDI path as four settable strings, exposed to COM under a
 * fixed GUID. ZalviroGroupsManagement builds one of these from each record that the groups service
 * returns.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure 
{
    [ComVisible(true)]
    [Guid("D262CCC4-8F83-4DDA-B688-63900C5BE8C9")]
    public class ZalviRoGroupDDIPathLnk : IZalviRoGroupDDIPathLnk
    {
        private string _Company;

        public string Company
        {
            get { return _Company; }
            set { _Company = value; }
        }
 

        private string _GroupID;

        public string GroupID
        {
            get { return _GroupID; }
            set { _GroupID = value; }
        }


        private string _DDIAlias;

        public string DDIAlias
        {
            get { return _DDIAlias; }
            set { _DDIAlias = value; }
        }


        private string _DDIPath;

        public string DDIPath
        {
            get { return _DDIPath; }
            set { _DDIPath = value; }
        }

        /// <summary>
        /// Assigns through the properties, so each value is stored exactly as given, null included.
        /// GetAllGroupDDIPathLinks passes the service record's GroupName in as groupID.
        /// </summary>
        public ZalviRoGroupDDIPathLnk(string company, string groupID, string ddiAlias, string ddiPath)
        {
            Company = company;
            GroupID = groupID;
            DDIAlias = ddiAlias;
            DDIPath = ddiPath;
        }
    }

}
