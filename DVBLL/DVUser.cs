using System;
using ZalviRo.Driver.Interop.Secure;

namespace DVBLL
{
    /// <summary>
    /// The signed-in portal user: the constructor checks the user name and password against the
    /// security database through the Driver service; User stays null when they are refused.
    /// </summary>
    [Serializable]
    public class DVUser
    {
        public DVUser(int ualTimeout, string uid, string userHostAddress, string pwd, string sessionID, string leoCnxID, DVSecurity.AuthMode authMode, string company)
        {
            UALTimeout = ualTimeout;
            UserHostAddress = userHostAddress;
            SessionID = sessionID;
            LeoCnxID = leoCnxID;
            AuthMode = authMode;
            Company = company ?? string.Empty;

            using (var users = new ZalviroUsersManagement())
            {
                // the service names the caller from the dvuser header (without it, from the Windows identity)
                users.InitConnection(DVSecurity.BuildDVUser(authMode, uid), leoCnxID);
                IZalviRoUser zalviroUser = users.GetUser(Company, uid);
                if (zalviroUser == null || !zalviroUser.IsActive || zalviroUser.UserPwd != pwd)
                    return;

                User = uid;
                IsAdministrator = users.IsUserAdmin(Company, uid);
            }
        }

        /// <summary>null when the sign-in was refused.</summary>
        public string User { get; private set; }
        public string Company { get; private set; }
        public bool IsAdministrator { get; private set; }
        public DVSecurity.AuthMode AuthMode { get; private set; }
        public int UALTimeout { get; private set; }
        public string UserHostAddress { get; private set; }
        public string SessionID { get; private set; }
        public string LeoCnxID { get; private set; }

        /// <summary>The user as the engine and the security server name him (DVSecurity.BuildDVUser).</summary>
        public string DVUserName
        {
            get { return User == null ? null : DVSecurity.BuildDVUser(AuthMode, User); }
        }
    }
}
