/*
 * Adapter that runs Global's license check for a fixed context and user, passing !DontUpdateUAL as
 * the update flag so callers can suppress the update.
 */
using System.Web;

namespace DVWEB
{
    public class CheckUALAndRedirectIfRequired : ICheckUALAndAdvise
    {
        public bool DontUpdateUAL { get; set;}
        private HttpContext context;
        private DVBLL.DVUser dvUser;
        public CheckUALAndRedirectIfRequired(HttpContext context, DVBLL.DVUser dvUser)
        {
            this.context = context;
            this.dvUser = dvUser;
        }
        public bool CheckUAL()
        {
            return Global.CheckUALAndRedirectToLicenseIssuePageIfRequired(context, dvUser, !this.DontUpdateUAL);
        }
    }
}
