/*
 * Links a user in a company to a right, with action and resource text and virtual references to
 * Rights and Users.
 */
namespace ZalviRo.Driver.WCF
{
    public class UserRights
    {
        public int RightID { get; set; }

        public int CompanyID { get; set; }

        public string UserID { get; set; }

        public string Action { get; set; }

        public string Resources { get; set; }


        public virtual Rights Rights { get; set; }

        public virtual Users Users { get; set; }
    }
}
