/*
 * Holds one group record for COM clients: company, ID, description, and the super-admin and active
 * flags. Each public property reads and writes its private auto-property directly, with no checks.
 * A record can be filled by the five-argument constructor, or created empty and then set property
 * by property.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// ZalviRoGroup
    /// </summary>
    [GuidAttribute("B1249491-7D7F-4A85-BE50-DF3AE3E3D6D8")]
    [ComVisibleAttribute(true)]
    public class ZalviRoGroup : IZalviRoGroup
    {
        /// <summary>
        /// These are the backing stores for the public properties, and they keep null or empty
        /// strings unchanged.
        /// </summary>
        private string _GroupCompany{get;set;}
        private string _GroupID{get;set;}
        private string _GroupDescription{get;set;}
        /// <summary>
        /// Both flags stay false when the parameterless constructor is used and nothing is set
        /// afterwards.
        /// </summary>
        private bool _IsSuperAdmin { get; set; }
        private bool _IsActive { get; set; }

        /// <summary>
        /// GroupCompany
        /// </summary>
        public string GroupCompany { get { return _GroupCompany; } set { _GroupCompany = value; } }
        /// <summary>
        /// GroupID
        /// </summary>
        public string GroupID { get { return _GroupID; } set { _GroupID = value; } }
        /// <summary>
        /// GroupDescription
        /// </summary>
        public string GroupDescription { get { return _GroupDescription; } set { _GroupDescription = value; } }
        /// <summary>
        /// IsSuperAdmin
        /// </summary>
        public bool IsSuperAdmin { get { return _IsSuperAdmin; } set { _IsSuperAdmin = value; } }
        /// <summary>
        /// IsActive
        /// </summary>
        public bool IsActive { get { return _IsActive; } set { _IsActive = value; } }

        /// <summary>
        /// ZalviRoGroup class constructor
        /// </summary>
        /// <param name="company"></param>
        /// <param name="groupName"></param>
        /// <param name="groupDescription"></param>
        /// <param name="isSuperAdmin"></param>
        /// <param name="isActive"></param>
        public ZalviRoGroup(string company, string groupName, string groupDescription, bool isSuperAdmin, bool isActive)
        {
            // The assignments go through the public setters, which write the private stores
            // directly.
            GroupCompany = company;
            // The groupName argument is stored as GroupID, so the name passed in becomes the
            // group's identifier.
            GroupID = groupName;
            GroupDescription = groupDescription;
            IsSuperAdmin = isSuperAdmin;
            IsActive = isActive;
        }

        /// <summary>
        /// ZalviRoGroup class constructor
        /// </summary>
        public ZalviRoGroup()
        {
        }
    }
}
