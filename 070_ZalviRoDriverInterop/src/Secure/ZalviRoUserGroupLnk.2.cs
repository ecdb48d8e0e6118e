using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// Class ZalviRoUserGroupLnk
    /// </summary>
    [Guid("FE914540-38BF-467F-90E0-6FD60E71D02F")]
    [ComVisible(true)]
    public class ZalviRoUserGroupLnk : IZalviRoUserGroupLnk
    {
        /// <summary>
        /// The COM-visible user/group link handed to legacy callers. It has no parameterless
        /// constructor, so COM clients receive instances rather than create them.
        /// </summary>
        private String _Company;
        /// <summary>
        /// Gets or sets the company.
        /// </summary>
        /// <value>The company.</value>
        public String Company
        {
            get { return _Company; }
            set { _Company = value; }
        }

        private String _UserID;
        /// <summary>
        /// Gets or sets the user ID.
        /// </summary>
        /// <value>The user ID.</value>
        public String UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }

        private String _GroupID;
        /// <summary>
        /// Gets or sets the group ID.
        /// </summary>
        /// <value>The group ID.</value>
        public String GroupID
        {
            get { return _GroupID; }
            set { _GroupID = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZalviRoUserGroupLnk"/> class.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="userID">The user ID.</param>
        /// <param name="groupID">The group ID.</param>
        public ZalviRoUserGroupLnk(String company, String userID, String groupID)
        {
            // Values are stored as given; null and empty strings are accepted.
            Company = company;
            UserID = userID;
            // Filled from the service's GroupName field by ZalviroUsersGroupsManagement.
            GroupID = groupID;
        }
    }
}
