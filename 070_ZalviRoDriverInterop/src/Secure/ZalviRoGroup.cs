/*
 * A COM-visible record for one group of a company: a string id, its company and a description,
 * plus a super-admin flag and an active flag. It only holds values and checks none of them. The
 * five-argument constructor assigns through the setters, and the empty one leaves the strings null
 * and both flags false for a COM client to set. The groupName argument is stored as GroupID, so
 * the group's name and its id are one value.
 */
using System;

using Microsoft.Win32;


namespace ZalviRo.Driver.Interop.Secure
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("B1249491-7D7F-4A85-BE50-DF3AE3E3D6D8")]
    public class ZalviRoGroup : IZalviRoGroup
    {
        #region Private
        string _GroupCompany;
        string _GroupID;
        string _GroupDescription;
        bool _IsSuperAdmin;
        bool _IsActive;
        #endregion

        #region Public properties
        public string GroupCompany
        {
            get { return _GroupCompany; }
            set { _GroupCompany = value; }
        }
        public string GroupID
        {
            get { return _GroupID; }
            set { _GroupID = value; }
        }
        public string GroupDescription
        {
            get { return _GroupDescription; }
            set { _GroupDescription = value; }
        }
        public bool IsSuperAdmin
        {
            get { return _IsSuperAdmin; }
            set { _IsSuperAdmin = value; }
        }
        public bool IsActive
        {
            get { return _IsActive; }
            set { _IsActive = value; }
        }
        #endregion

        #region Constructors
        public ZalviRoGroup(string company, string groupName, string groupDescription, bool isSuperAdmin, bool isActive)
        {
            GroupCompany = company;
            GroupID = groupName;
            GroupDescription = groupDescription;
            IsSuperAdmin = isSuperAdmin;
            IsActive = isActive;
        }
        public ZalviRoGroup()
        {
        }
        #endregion
    }
}
