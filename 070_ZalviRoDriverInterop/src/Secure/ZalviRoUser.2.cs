using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// Class ZalviRoUser
    /// </summary>
    [Guid("4BF2E60C-3A40-4F3D-8E80-7D90EF72C6AE")]
    [ComVisible(true)]
    public class ZalviRoUser : IZalviRoUser
    {
        /// <summary>
        /// Plain COM-visible data holder for a user. It has no validation; every property accepts
        /// any value.
        /// </summary>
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

        private String _UserCompany;
        /// <summary>
        /// Gets or sets the user company.
        /// </summary>
        /// <value>The user company.</value>
        public String UserCompany
        {
            get { return _UserCompany; }
            set { _UserCompany = value; }
        }

        private String _UserLastName;
        /// <summary>
        /// Gets or sets the user last name.
        /// </summary>
        /// <value>The user last name.</value>
        public String UserLastName
        {
            get { return _UserLastName; }
            set { _UserLastName = value; }
        }

        private String _UserPwd;
        /// <summary>
        /// Gets or sets the user PWD.
        /// </summary>
        /// <value>The user PWD.</value>
        public String UserPwd
        {
            // Returned exactly as it was stored.
            get { return _UserPwd; }
            set { _UserPwd = value; }
        }

        private Boolean _IsActive;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public Boolean IsActive
        {
            get { return _IsActive; }
            set { _IsActive = value; }
        }

        private Boolean _IsCal;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is cal.
        /// </summary>
        /// <value><c>true</c> if this instance is cal; otherwise, <c>false</c>.</value>
        public Boolean IsCal
        {
            get { return _IsCal; }
            set { _IsCal = value; }
        }

        private Boolean _IsWebBuilderUser;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is web builder user.
        /// </summary>
        /// <value><c>true</c> if this instance is web builder user; otherwise, <c>false</c>.</value>
        public Boolean IsWebBuilderUser
        {
            get { return _IsWebBuilderUser; }
            set { _IsWebBuilderUser = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZalviRoUser"/> class.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="userCompany">The user company.</param>
        /// <param name="lastName">The user last name.</param>
        /// <param name="userPwd">The user PWD.</param>
        /// <param name="isActive">if set to <c>true</c> [is active].</param>
        /// <param name="isCal">if set to <c>true</c> [is cal].</param>
        /// <param name="isWebBuilderUser">if set to <c>true</c> [is web builder user].</param>
        public ZalviRoUser(String userName, String userCompany, String lastName, String userPwd, Boolean isActive, Boolean isCal, Boolean isWebBuilderUser)
        {
            // The userName argument is stored as UserID.
            UserID = userName;
            UserCompany = userCompany;
            UserLastName = lastName;
            // Stored exactly as passed in.
            UserPwd = userPwd;
            IsActive = isActive;
            IsCal = isCal;
            IsWebBuilderUser = isWebBuilderUser;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZalviRoUser"/> class.
        /// </summary>
        public ZalviRoUser()
        {
        }
    }
}
