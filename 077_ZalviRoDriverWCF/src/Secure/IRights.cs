/*
 * Declares a WCF service contract for right definitions of a company and for the rights set on
 * users and on groups. The user half and the group half mirror each other operation for operation,
 * and most operations let a right be named either by name or by ID. Definitions come back as
 * ZalviRoRightInfos_wcf. A user's or group's right comes back as ZalviRoRight_wcf, which adds
 * ItemID, Action and Resources.
 */
using System.ServiceModel;

namespace ZalviRo.Driver.WCF.Secure
{
    [ServiceContract]
    public interface IRights
    {
        [OperationContract]
        ZalviRoRightInfos_wcf[] GetAllRights(string company);

        /// <summary>
        /// The reply is a struct, so an unknown rightName still yields a value with RightID 0 and
        /// null strings; RightIDExists checks presence only by ID.
        /// </summary>
        [OperationContract]
        ZalviRoRightInfos_wcf GetRightInfos(string company, string rightName);

        [OperationContract]
        ZalviRoRightInfos_wcf GetRightInfosByID(string company, int rightID);

        [OperationContract]
        bool RightIDExists(string company, int rightID);

        /// <summary>
        /// resType is one string, while ZalviRoRightInfos_wcf exposes both an array and a string
        /// form.
        /// </summary>
        [OperationContract]
        void AddNewRight(string company, string rightName, string description, string resType);

        /// <summary>
        /// Takes rightID from the caller, which AddNewRight does not; rightResType is one string,
        /// like AddNewRight's resType.
        /// </summary>
        [OperationContract]
        void RestoreRight(string company, int rightID, string rightName, string rightDesc, string rightResType);

        //users rights part

        [OperationContract]
        ZalviRoRight_wcf[] GetAllUsersRights(string company);

        [OperationContract]
        ZalviRoRight_wcf[] GetUserAllRights(string company, string user);

        [OperationContract]
        bool UserRightByIDIsDefined(string company, string user, int rightID);

        /// <summary>
        /// ZalviRoRight_wcf is a struct, so GetUserRightByID and GetUserRight never return null.
        /// UserRightByIDIsDefined answers presence.
        /// </summary>
        [OperationContract]
        ZalviRoRight_wcf GetUserRightByID(string company, string user, int rightID);

        [OperationContract]
        ZalviRoRight_wcf GetUserRight(string company, string user, string rightName);

        /// <summary>
        /// rightAction and rightResources are single strings here, while SetUserRights sends whole
        /// ZalviRoRight_wcf elements that carry Resources as string[] alongside ResourcesStr.
        /// </summary>
        [OperationContract]
        void SetUserRight(string company, string user, string rightName, string rightAction, string rightResources);

        [OperationContract]
        void SetUserRightByID(string company, string user, int rightID, string rightAction, string rightResources);

        [OperationContract]
        void SetUserRights(string company, string user, ZalviRoRight_wcf[] rights);

        [OperationContract]
        bool RemoveUserRight(string company, string user, string rightName);

        [OperationContract]
        bool RemoveUserRightByID(string company, string user, int rightID);

        [OperationContract]
        void ResetUserRights(string company, string user);

        //groups rights part

        [OperationContract]
        ZalviRoRight_wcf[] GetAllGroupsRights(string company);

        [OperationContract]
        ZalviRoRight_wcf[] GetGroupAllRights(string company, string groupName);

        [OperationContract]
        bool GroupRightByIDIsDefined(string company, string groupName, int rightID);

        /// <summary>
        /// GroupRightByIDIsDefined is the presence check on this side, matching the user half.
        /// </summary>
        [OperationContract]
        ZalviRoRight_wcf GetGroupRightByID(string company, string groupName, int rightID);

        [OperationContract]
        ZalviRoRight_wcf GetGroupRight(string company, string groupName, string rightName);

        [OperationContract]
        void SetGroupRight(string company, string groupName, string rightName, string rightAction, string rightResources);

        [OperationContract]
        void SetGroupRightByID(string company, string groupName, int rightID, string rightAction, string rightResources);

        /// <summary>
        /// Each element carries its own Company, RightName, RightID and ItemID besides the company
        /// and groupName arguments, so the group can be named twice for each element.
        /// </summary>
        [OperationContract]
        void SetGroupRights(string company, string groupName, ZalviRoRight_wcf[] rights);

        [OperationContract]
        bool RemoveGroupRight(string company, string groupName, string rightName);

        [OperationContract]
        bool RemoveGroupRightByID(string company, string groupName, int rightID);

        [OperationContract]
        void ResetGroupRights(string company, string groupName);
    }
}
