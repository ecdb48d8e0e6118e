/*
 * Declares a COM-visible contract for named rights and for the grants users and groups hold on
 * them within a company. A right is defined by name, description and resource type, and looked up
 * by name or integer ID. Each grant pairs an action string with a resources string. User and group
 * members mirror each other: list all, get one by name or ID, test by ID, set one, set many,
 * remove and reset.
 */
using System;
using System.Runtime.InteropServices;
using ZalviRo.Driver.WCF.Secure;

namespace ZalviRo.Driver.Interop.Secure
{
    [Guid("BC404DEA-0646-43EC-BCC4-A49FE9C8995A")]
    [ComVisible(true)]
    public interface IRightsManagement
    {
        [ComVisible(true)]
        void CheckConnection(string dvUser);

        [ComVisible(true)]
        void InitConnection(string dvUser, string cnxId);

        [ComVisible(true)]
        IZalviRoRightInfos[] GetAllRights(string company);
     
        [ComVisible(true)]
        IZalviRoRightInfos GetRightInfos(string company, string rightName);

        [ComVisible(true)]
        bool RightIDExists(string company, int rightID);
        
        [ComVisible(true)]
        IZalviRoRightInfos GetRightInfosByID(string company, int rightID);

        /// <summary>
        /// AddNewRight returns void, unlike AddNewMenu and the property Add members, so this call
        /// does not hand back the new right's ID.
        /// </summary>
        [ComVisible(true)]
        void AddNewRight(string company, string rightName, string description, string resType);

        [ComVisible(true)]
        void RestoreRight(string company, int rightID, string rightName, string rightDesc, string rightResType);
        
        [ComVisible(true)]
        IZalviRoRight[] GetAllUsersRights(string company);

        [ComVisible(true)]
        IZalviRoRight[] GetUserAllRights(string company, string user);

        [ComVisible(true)]
        IZalviRoRight GetUserRight(string company, string user, string rightName);

        [ComVisible(true)]
        bool UserRightByIDIsDefined(string company, string user, int rightID);
        
        [ComVisible(true)]
        IZalviRoRight GetUserRightByID(string company, string user, int rightID);

        /// <summary>
        /// The name and ID forms of each setter carry distinct names because COM exports no
        /// overloads. rightAction and rightResources are adjacent strings, so swapping them in a
        /// positional COM call goes unnoticed at compile time.
        /// </summary>
        [ComVisible(true)]
        void SetUserRight(string company, string user, string rightName, string rightAction, string rightResources);

        [ComVisible(true)]
        void SetUserRightByID(string company, string user, int rightID, string rightAction, string rightResources);

        /// <summary>
        /// The whole set of rights for one user is sent as a SAFEARRAY of IZalviRoRight pointers in
        /// one call; SetUserRight handles a single right.
        /// </summary>
        [ComVisible(true)]
        void SetUserRights(string company, string user, IZalviRoRight[] rights);

        [ComVisible(true)]
        bool RemoveUserRight(string company, string user, string rightName);

        [ComVisible(true)]
        bool RemoveUserRightByID(string company, string user, int rightID);

        [ComVisible(true)]
        void ResetUserRights(string company, string user);

        [ComVisible(true)]
        IZalviRoRight[] GetAllGroupsRights(string company);

        [ComVisible(true)]
        IZalviRoRight[] GetGroupAllRights(string company, string groupName);

        [ComVisible(true)]
        bool GroupRightByIDIsDefined(string company, string groupName, int rightID);
        
        [ComVisible(true)]
        IZalviRoRight GetGroupRightByID(string company, string groupName, int rightID);
        
        [ComVisible(true)]
        IZalviRoRight GetGroupRight(string company, string groupName, string rightName);

        /// <summary>
        /// Group setters repeat the user setters' parameter order, with groupName in place of user,
        /// so rightAction still comes before rightResources.
        /// </summary>
        [ComVisible(true)]
        void SetGroupRight(string company, string groupName, string rightName, string rightAction, string rightResources);

        [ComVisible(true)]
        void SetGroupRightByID(string company, string groupName, int rightID, string rightAction, string rightResources);

        [ComVisible(true)]
        void SetGroupRights(string company, string groupName, IZalviRoRight[] rights);

        [ComVisible(true)]
        bool RemoveGroupRight(string company, string groupName, string rightName);
        
        [ComVisible(true)]
        bool RemoveGroupRightByID(string company, string groupName, int rightID);

        [ComVisible(true)]
        void ResetGroupRights(string company, string groupName);
    }
}
