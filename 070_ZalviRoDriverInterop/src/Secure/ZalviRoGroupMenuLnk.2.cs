/*
 * Links a group within a company to a menu by its integer ID, as a COM-visible record. The public
 * properties pass straight through to private auto-properties, and the only constructor takes all
 * three values.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// ZalviRoGroupMenuLnk
    /// </summary>
    [GuidAttribute("DB7C0AF5-AF76-46D2-81EF-F39117D4F775")]
    [ComVisibleAttribute(true)]
    public class ZalviRoGroupMenuLnk : IZalviRoGroupMenuLnk
    {
        private string _Company{get;set;}
        private string _GroupID{get;set;}
        /// <summary>
        /// The menu identifier is an int, unlike the string keys used for the company and the
        /// group.
        /// </summary>
        private int _MenuID { get; set; }

        /// <summary>
        /// Company
        /// </summary>
        public string Company { get { return _Company; } set { _Company = value; } }
        /// <summary>
        /// GroupID
        /// </summary>
        public string GroupID { get { return _GroupID; } set { _GroupID = value; } }
        /// <summary>
        /// MenuID
        /// </summary>
        public int MenuID { get { return _MenuID; } set { _MenuID = value; } }

        /// <summary>
        /// ZalviRoGroupMenuLnk class constructor
        /// </summary>
        /// <param name="company"></param>
        /// <param name="groupID"></param>
        /// <param name="menuID"></param>
        public ZalviRoGroupMenuLnk(string company, string groupID, int menuID)
        {
           // No range check is made, so a zero or negative menu ID is stored as given.
           Company = company;
           GroupID = groupID;
           MenuID = menuID;
        }
    }
}
