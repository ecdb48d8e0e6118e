/*
 * Holds one link between a user and a group within a company as three strings, and exposes it to
 * COM under a fixed Guid through the IZalviRoUserGroupLnk interface. Each value can be read and
 * replaced through its property, with no checks on what is stored.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    [ComVisible(true)]
    [Guid("FE914540-38BF-467F-90E0-6FD60E71D02F")]
    public class ZalviRoUserGroupLnk : IZalviRoUserGroupLnk
    {
        #region [=== Members ===]
        private String _Company;
        private String _UserID;
        private String _GroupID;
        #endregion

        #region [=== Public methods ===]

        #region [--- Ctors ---]
        /// <summary>
        /// Stores the three values as given, null or empty included, through the property setters.
        /// </summary>
        public ZalviRoUserGroupLnk(String company, String userID, String groupID)
        {
            Company = company;
            UserID = userID;
            GroupID = groupID;
        }
        #endregion
    
        #region [--- Getters Setters ---]

        public String Company
        {
            set { _Company = value; }
            get { return (_Company); }
        }

        public String UserID
        {
            set { _UserID = value; }
            get { return (_UserID); }
        }

        public String GroupID
        {
            set { _GroupID = value; }
            get { return (_GroupID); }
        }

        #endregion

        #endregion
    }
}
