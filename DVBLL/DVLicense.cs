using System;

namespace DVBLL
{
    /// <summary>
    /// The product's licence as the security server grants it: user access licences (UAL) of the
    /// web portal and the licence edition. Every answer comes from the server; nothing here grants.
    /// </summary>
    public static class DVLicense
    {
        // the server's own codes (SetSecureUserAccessLicense)
        public enum ual_retcode
        {
            ual_ok,
            ual_error_unknown,
            ual_error_bad_required_lic_type,
            ual_error_user_has_no_cal,
            ual_error_cannot_change_ip,
            ual_error_max_cal_reached,
            ual_error_max_sim_reached
        }

        public enum ual_prod
        {
            ual_prodConnect = 1,
            ual_prodWebPortal
        }

        public enum ual_lictype
        {
            ual_licCAL = 1,
            // the portal's simultaneous-users licence
            EBIS,
            // a run of a menu item (the web player) and a request of a workspace item
            UAL_LIC_WEBPLAYER,
            UAL_LIC_REQUEST
        }

        /// <summary>
        /// Takes (or renews for timeoutInMinutes) a web-portal access licence for the user's session.
        /// Empty when granted, else the server's refusal.
        /// </summary>
        public static string SetSecureUserAccessLicenseWP(int timeoutInMinutes, ual_lictype licType, string user, string userHostAddress, string sessionID, string leoCnxID)
        {
            int ret;
            try
            {
                ret = new SECHLPSXLib.D7ServerMiscToolsX().SetSecureUserAccessLicense(timeoutInMinutes, (int)ual_prod.ual_prodWebPortal, (int)licType, user, userHostAddress, sessionID, leoCnxID);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return ret == (int)ual_retcode.ual_ok ? string.Empty : ((ual_retcode)ret).ToString();
        }

        public static void RemoveSecureUserAccessLicense(string user, string sessionID)
        {
            new SECHLPSXLib.D7ServerMiscToolsX().RemoveSecureUserAccessLicense((int)ual_prod.ual_prodWebPortal, user, sessionID);
        }

        /// <summary>The code of the product's licence, as the security server holds it (what the news feed is asked with).</summary>
        public static string GetCodeLicense()
        {
            return new SECHLPSXLib.D7ServerMiscToolsX().GetLicenseCode();
        }

        /// <summary>
        /// The web portal's licence counts as the security server holds them: named users (CAL) in use,
        /// concurrent users in use, named users granted, concurrent users granted, and whether client access is allowed.
        /// </summary>
        public static void GetWebPortalInfo(out int cnt, out int deviceCnt, out int conCnt, out int devideConCnt, out bool hasClientAccess)
        {
            new SECHLPSXLib.D7ServerMiscToolsX().GetWebPortalInfo(out cnt, out deviceCnt, out conCnt, out devideConCnt, out hasClientAccess);
        }

        /// <summary>
        /// The access licences the security server holds (Parameters/Admin.aspx's connected users, DWUsers): product,
        /// licence type, user, host address and minutes left of each; one is given back by RemoveSecureUserAccessLicense.
        /// </summary>
        public static PendingSecureUserList GetSecureUserAccessLicenseList()
        {
            var list = new PendingSecureUserList();
            foreach (string[] row in new SECHLPSXLib.D7ServerMiscToolsX().GetSecureUserAccessLicenses())
                list.Add(new PendingSecureUser { Prod = (ual_prod)int.Parse(row[0]), Type = (ual_lictype)int.Parse(row[1]), User = row[2], IP = row[3], Lifetime = int.Parse(row[4]) });
            return list;
        }

        /// <summary>Whether the licence grants any named (CAL) or concurrent users.</summary>
        public static bool IsConnectUsersDefined()
        {
            int cnt, deviceCnt, conCnt, devideConCnt;
            bool hasClientAccess;
            GetWebPortalInfo(out cnt, out deviceCnt, out conCnt, out devideConCnt, out hasClientAccess);
            return conCnt > 0 || devideConCnt > 0;
        }

        /// <summary>Whether the licence grants the alerts of export tasks.</summary>
        public static bool IsLicenseAlerts()
        {
            return GetLicenseType() != cert_dataset_edition.none;
        }

        public static cert_dataset_edition GetLicenseType()
        {
            return (cert_dataset_edition)new SECHLPSXLib.D7ServerMiscToolsX().GetLicenseEdition();
        }
    }

    /// <summary>An access licence the security server holds (DVLicense.GetSecureUserAccessLicenseList).</summary>
    public class PendingSecureUser
    {
        public DVLicense.ual_prod Prod { get; set; }
        public DVLicense.ual_lictype Type { get; set; }
        public string User { get; set; }
        public string IP { get; set; }
        /// <summary>Minutes left before the licence is given back without a request.</summary>
        public int Lifetime { get; set; }
    }

    public class PendingSecureUserList : System.Collections.Generic.List<PendingSecureUser>
    {
    }

    public enum cert_dataset_edition
    {
        none = 0,
        enterprise,
        offline_enterprise,
        nomad,
        SSD,
        SSD_LITE
    }
}
