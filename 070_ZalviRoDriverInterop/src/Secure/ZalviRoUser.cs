/*
 * Carries one user record, with ID, company, last name, password and three flags, across the COM
 * boundary through IZalviRoUser. It is a plain holder: each setter stores its value unchanged, and
 * nothing here checks or links the fields.
 */
using System;

using System.Runtime.InteropServices;


namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// The fixed Guid is the class ID COM clients use to create this type, so it must stay the same
    /// between builds.
    /// </summary>
    [ComVisible(true)]
    [Guid("4BF2E60C-3A40-4F3D-8E80-7D90EF72C6AE")]
    public class ZalviRoUser : IZalviRoUser
    {
        private string _UserID;
        private string _UserCompany;
        private string _UserLastName;
        private string _UserPwd;
        /// <summary>
        /// The three flags are false when the parameterless constructor is used.
        /// </summary>
        private bool _IsActive;
        private bool _IsCal;
        private bool _IsWebBuilderUser;

        public string UserID 
        { 
            get 
            {
                return _UserID;
            } 
            set 
            {
                _UserID = value;    
            } 
        }
        public string UserCompany
        {
            get
            {
                return _UserCompany;
            }
            set
            {
                _UserCompany = value;
            }
        }
        public string UserLastName
        {
            get
            {
                return _UserLastName;
            }
            set
            {
                _UserLastName = value;
            }
        }
        public string UserPwd
        {
            get
            {
                return _UserPwd;
            }
            set
            {
                _UserPwd = value;
            }
        }
        public bool IsActive
        {
            get
            {
                return _IsActive;
            }
            set
            {
                _IsActive = value;
            }
        }
        public bool IsCal
        {
            get
            {
                return _IsCal;
            }
            set
            {
                _IsCal = value;
            }
        }
        public bool IsWebBuilderUser
        {
            get
            {
                return _IsWebBuilderUser;
            }
            set
            {
                _IsWebBuilderUser = value;
            }
        }
       
        /// <summary>
        /// userName is stored as UserID and lastName as UserLastName; the three flags follow in the
        /// field order, so callers must pass them as isActive, isCal, isWebBuilderUser.
        /// </summary>
        public ZalviRoUser(string userName, string userCompany, string lastName, string userPwd, bool isActive, bool isCal, bool isWebBuilderUser)
        {
            UserID = userName;
            UserCompany = userCompany;
            UserLastName = lastName;
            UserPwd = userPwd;
            IsActive = isActive;
            IsCal = isCal;
            IsWebBuilderUser = isWebBuilderUser;
        }



        /// <summary>
        /// Needed for COM creation; the strings stay null and the flags false until a client sets
        /// them.
        /// </summary>
        public ZalviRoUser()
        {

        }

    }
}
