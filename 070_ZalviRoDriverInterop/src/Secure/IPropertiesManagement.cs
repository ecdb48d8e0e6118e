/*
 * Declares a COM-visible contract for typed properties in a company and the values users and
 * groups hold for them. A property is addressed either by name plus model string or by integer
 * propID, and most operations exist in both forms. The user members and group members mirror each
 * other one for one. Some properties carry an AD attribute name, and separate members list
 * attribute names and read a property's AD value for a user or group. The Add members return an
 * int, while RestoreProperty and UpdatePropertyInfosByID take propID from the caller.
 */
using System;
using System.Runtime.InteropServices;
using ZalviRo.Driver.WCF.Secure;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// Exported as a dual interface, so its 45 methods take vtable slots 7 through 51 in
    /// declaration order. Appending is the only change that keeps existing early-bound clients
    /// aligned.
    /// </summary>
    [Guid("F1870281-CFF0-430B-B972-92D59BF340DC")]
    [ComVisible(true)]
    public interface IPropertiesManagement
    {
        [ComVisible(true)]
        void CheckConnection(string dvUser);

        [ComVisible(true)]
        void InitConnection(string dvUser, string cnxId);

        /// <summary>
        /// bModel crosses COM as VARIANT_BOOL, where true is -1 and false is 0. GetUserProperties
        /// and GetGroupProperties take the same flag in the same last position.
        /// </summary>
        [ComVisible(true)]
        IZalviRoProperty[] GetAllProperties(string company, bool bModel);

        [ComVisible(true)]
        IZalviRoProperty[] GetPropertiesInfos(string company, string model);
        
        [ComVisible(true)]
        string[] GetPropertiesNames(string company, string propModel);

        [ComVisible(true)]
        IZalviRoProperty GetPropertyInfos(string company, string propName, string propModel);
        
        [ComVisible(true)]
        bool PropertyExists(string company, string propName, string propModel);

        [ComVisible(true)]
        string MigrateModelPropToSecureProp(string company, string propName, string propModel);

        [ComVisible(true)]
        IZalviRoProperty[] GetUserProperties(string company, string user, bool bModel);

        [ComVisible(true)]
        bool PropertyByIDHasUserValue(string company, string user, int propID);

        [ComVisible(true)]
        IZalviRoPropertyValue GetUserPropertyByIDValue(string company, string user, int propID);

        [ComVisible(true)]
        bool RemoveUserProperty(string company, string user, string propName, string propModel);

        [ComVisible(true)]
        bool RemoveUserPropertyByID(string company, string user, int propID);

        [ComVisible(true)]
        void SetUserPropertyValue(string company, string user, string propName, string propModel, string propValue);

        [ComVisible(true)]
        void SetUserPropertyByIDValue(string company, string user, int propID, string propValue);

        [ComVisible(true)]
        void SetUserProperties(string company, string user, IZalviRoProperty[] properties);

        [ComVisible(true)]
        IZalviRoPropertyValue[] GetAllUsersProperties(string company);

        [ComVisible(true)]
        IZalviRoProperty[] GetGroupProperties(string company, string groupName, bool bModel);

        [ComVisible(true)]
        bool PropertyByIDHasGroupValue(string company, string groupName, int propID);

        [ComVisible(true)]
        IZalviRoPropertyValue GetGroupPropertyByIDValue(string company, string group, int propID);

        [ComVisible(true)]
        bool RemoveGroupProperty(string company, string groupName, string propName, string propModel);

        [ComVisible(true)]
        bool RemoveGroupPropertyByID(string company, string groupName, int propID);

        [ComVisible(true)]
        void SetGroupPropertyValue(string company, string groupName, string propName, string propModel, string propValue);

        [ComVisible(true)]
        void SetGroupPropertyByIDValue(string company, string groupName, int propID, string propValue);

        [ComVisible(true)]
        void SetGroupProperties(string company, string groupname, IZalviRoProperty[] properties);

        [ComVisible(true)]
        IZalviRoPropertyValue[] GetAllGroupsProperties(string company);

        [ComVisible(true)]
        bool RemoveProperty(string company, string propName, string propModel);
        
        [ComVisible(true)]
        bool RemovePropertyByID(string company, int propID);
        
        /// <summary>
        /// A property and all its per-user and per-group values travel in one COM call, as the same
        /// pair of value arrays that AddNewPropertyWithValues takes.
        /// </summary>
        [ComVisible(true)]
        void UpdatePropertyInfos(string company, string propName, string propModel, IZalviRoProperty zalviroProp, IZalviRoPropertyValue[] usersValues, IZalviRoPropertyValue[] groupsValues);

        [ComVisible(true)]
        void SetPropertyModel(string company, string propName, string propModel);

        /// <summary>
        /// Three Add members share a leading parameter order and differ only in trailing
        /// parameters. AddNewProperty stops at propType, AddNewADProperty adds propADAttr, and this
        /// one adds both value arrays. They need distinct names because COM exports no overloads.
        /// </summary>
        [ComVisible(true)]
        int AddNewPropertyWithValues(string company, string propName, string propModel, string propDesc, int propType, string propADAttr, IZalviRoPropertyValue[] usersValues, IZalviRoPropertyValue[] groupsValues);

        [ComVisible(true)]
        int AddNewProperty(string company, string propName, string propModel, string propDesc, int propType);

        [ComVisible(true)]
        int AddNewADProperty(string company, string propName, string propModel, string propDesc, int propType, string propADAttr);

        [ComVisible(true)]
        IZalviRoProperty GetPropertyInfosByID(string company, int propID);

        [ComVisible(true)]
        void UpdatePropertyInfosByID(string company, int propID, string propName, string propModel, string propDesc, int propType, string propADAttr);

        [ComVisible(true)]
        bool PropertyByIDExists(string company, int propID);

        [ComVisible(true)]
        void DeleteModelProperties(string company, string propModel);

        [ComVisible(true)]
        void UpdatePropertiesModel(string company, string oldModel, string newModel);

        /// <summary>
        /// Parameters here come in a different order from AddNewProperty: type before description,
        /// with model last. COM callers bind by position, so a swapped pair of string arguments is
        /// not caught at compile time.
        /// </summary>
        [ComVisible(true)]
        void RestoreProperty(string company, int propertyID, string propertyName, int propertyType, string propertyDesc, string propertyModel);

        /// <summary>
        /// These two members take no company argument, unlike every other member of this interface.
        /// </summary>
        [ComVisible(true)]
        string[] GetADUserAttrList();

        [ComVisible(true)]
        string[] GetADGroupAttrList();

        [ComVisible(true)]
        bool IsADUserProperty(string company, int propID);

        [ComVisible(true)]
        bool IsADGroupProperty(string company, int propID);

        /// <summary>
        /// propID comes before the user name here, which is the reverse of GetUserPropertyByIDValue
        /// (user, then propID).
        /// </summary>
        [ComVisible(true)]
        string GetADUserPropertyValue(string company, int propID, string user);

        [ComVisible(true)]
        string GetADGroupPropertyValue(string company, int propID, string group);
    }    
}
