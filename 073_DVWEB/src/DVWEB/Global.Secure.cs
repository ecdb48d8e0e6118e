using System;
using System.Collections.Generic;
using System.IO;

namespace DVWEB
{
    /// <summary>What the security administration (DWSecure, Secure.aspx) asks of the application.</summary>
    public partial class Global
    {
        /// <summary>Whether /Parameters/Identification.aspx offers the password change.</summary>
        public static bool ChangePasswordAllowed { get { return GetBool("ChangePasswordAllowed", true); } }

        /// <summary>The rights the security server knows, for the signed-in administrator's company.</summary>
        public static List<SecureRightInfos> GetRightsInfos()
        {
            return DWSecure.GetSecureRightsInfos(DWState.DVUser.Company);
        }

        /// <summary>A menu's path: not empty, without characters a path can't hold, and rooted.</summary>
        public static bool IsFilePathValid(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                return false;
            return Path.IsPathRooted(path) || path.StartsWith("\\\\");
        }

        public static string[] GetListADUserAttributes()
        {
            return DVBLL.DVSecure.GetADUserAttrList(DWState.DVUser);
        }

        public static string[] GetListADGroupAttributes()
        {
            return DVBLL.DVSecure.GetADGroupAttrList(DWState.DVUser);
        }
    }
}
