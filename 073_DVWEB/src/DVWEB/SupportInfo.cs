/*
 * Holds support contact details as six strings that start empty rather than null. Copy returns a
 * new instance with the same values, so setting a property on the copy leaves the source
 * unchanged.
 */
using System.Web;

namespace DVWEB
{
    public class SupportInfo
    {
        public string Company { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string Contact { get; set; }
        public string Mail { get; set; }
        public string WebSite { get; set; }

        public SupportInfo()
        {
            Company = "";
            Address = "";
            Phone = "";
            Contact = "";
            Mail = "";
            WebSite = "";
        }

        public SupportInfo Copy()
        {
            return new SupportInfo
            {
                Company = this.Company,
                Address = this.Address,
                Phone = this.Phone,
                Contact = this.Contact,
                Mail = this.Mail,
                WebSite = this.WebSite
            };
        }
    }
}
