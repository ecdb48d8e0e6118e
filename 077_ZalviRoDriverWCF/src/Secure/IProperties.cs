/*
 * Declares a WCF service contract for property definitions of a company and for the values those
 * properties hold for users and groups. A definition is named either by name plus model or by an
 * int ID, and several user and group operations come in both forms. Values travel as
 * ZalviRoPropertyValue_wcf, pairing a PropertyID and Company with an ItemID and a value.
 * AddNewProperty and UpdatePropertyInfos take user and group values in the same call as the
 * definition. A property type is the int form of ZalviRoPropertyType, and the two AD kinds have
 * their own attribute lists and value readers.
 */
using System.ServiceModel;

namespace ZalviRo.Driver.WCF.Secure
{
    [ServiceContract]
    public interface IProperties
    {
        [OperationContract]
        ZalviRoProperty_wcf[] GetAllProperties(string company, bool bModel);

        /// <summary>
        /// The reply is a struct, so it is never null; PropertyExists answers presence here, and
        /// PropertyByIDExists does the same for GetPropertyInfosByID.
        /// </summary>
        [OperationContract]
        ZalviRoProperty_wcf GetPropertyInfos(string company, string propName, string propModel);

        [OperationContract]
        ZalviRoProperty_wcf[] GetPropertiesInfos(string company, string propModel);

        [OperationContract]
        string[] GetPropertiesNames(string company, string propModel);

        [OperationContract]
        bool PropertyExists(string company, string propName, string propModel);

        //user implicated

        [OperationContract]
        ZalviRoProperty_wcf[] GetUserProperties(string company, string user, bool bModel);

        [OperationContract]
        bool PropertyByIDHasUserValue(string company, string user, int propID);

        /// <summary>
        /// A struct reply, so a user with no value still gets one, with PropertyID 0 and null
        /// strings; PropertyByIDHasUserValue tells the two cases apart.
        /// </summary>
        [OperationContract]
        ZalviRoPropertyValue_wcf GetUserPropertyByIDValue(string company, string user, int propID);

        [OperationContract]
        bool RemoveUserProperty(string company, string user, string propName, string propModel);

        [OperationContract]
        bool RemoveUserPropertyByID(string company, string user, int propID);

        [OperationContract]
        void SetUserPropertyValue(string company, string user, string propName, string propModel, string propValue);

        [OperationContract]
        void SetUserPropertyByIDValue(string company, string user, int propID, string propValue);

        /// <summary>
        /// Each ZalviRoProperty_wcf element carries its full definition, PropertyType included,
        /// not only a value.
        /// </summary>
        [OperationContract]
        void SetUserProperties(string company, string user, ZalviRoProperty_wcf[] properties);

        /// <summary>
        /// Returns values for every user of the company at once. Each element has a PropertyID and
        /// ItemID but no property name or model, so matching it to a definition goes by ID.
        /// </summary>
        [OperationContract]
        ZalviRoPropertyValue_wcf[] GetAllUsersProperties(string company);

        //group implicated

        [OperationContract]
        ZalviRoProperty_wcf[] GetGroupProperties(string company, string groupName, bool bModel);

        [OperationContract]
        bool PropertyByIDHasGroupValue(string company, string groupName, int propID);

        [OperationContract]
        ZalviRoPropertyValue_wcf GetGroupPropertyByIDValue(string company, string groupName, int propID);

        [OperationContract]
        bool RemoveGroupProperty(string company, string groupName, string propName, string propModel);

        [OperationContract]
        bool RemoveGroupPropertyByID(string company, string groupName, int propID);

        [OperationContract]
        void SetGroupPropertyValue(string company, string groupName, string propName, string propModel, string propValue);

        [OperationContract]
        void SetGroupPropertyByIDValue(string company, string groupName, int propID, string propValue);

        [OperationContract]
        void SetGroupProperties(string company, string groupName, ZalviRoProperty_wcf[] properties);

        [OperationContract]
        ZalviRoPropertyValue_wcf[] GetAllGroupsProperties(string company);

        //property implicated

        [OperationContract]
        bool RemoveProperty(string company, string propName, string propModel);

        [OperationContract]
        bool RemovePropertyByID(string company, int propID);

        /// <summary>
        /// Names the definition by propName and propModel, while zalviroProp also carries
        /// PropertyName, PropertyModel and PropertyID, so the identity travels twice. usersValues
        /// and groupsValues go in the same message as the definition.
        /// </summary>
        [OperationContract]
        void UpdatePropertyInfos(string company, string propName, string propModel, ZalviRoProperty_wcf zalviroProp, ZalviRoPropertyValue_wcf[] usersValues, ZalviRoPropertyValue_wcf[] groupsValues);

        /// <summary>
        /// propType is an int, not ZalviRoPropertyType. A cast member gives its declaration index,
        /// for example (int)ZalviRoPropertyType.ADUserProp is 6.
        /// </summary>
        [OperationContract]
        int AddNewProperty(string company, string propName, string propModel, string propDesc, int propType, string propADAttr, ZalviRoPropertyValue_wcf[] usersValues, ZalviRoPropertyValue_wcf[] groupsValues);

        [OperationContract]
        void SetPropertyModel(string company, string propName, string propModel);

        /// <summary>
        /// propType takes the same ints as AddNewProperty, counted from String at 0 in declaration
        /// order: Numeric is 1, Time 3 and Unknown 5.
        /// </summary>
        [OperationContract]
        void UpdatePropertyInfosByID(string company, int propID, string propName, string propModel, string propDesc, int propType, string propADAttr);

        [OperationContract]
        ZalviRoProperty_wcf GetPropertyInfosByID(string company, int propID);

        [OperationContract]
        bool PropertyByIDExists(string company, int propID);

        [OperationContract]
        void DeleteModelProperties(string company, string propModel);

        [OperationContract]
        void UpdatePropertiesModel(string company, string oldModel, string newModel);

        /// <summary>
        /// Unlike AddNewProperty, which returns an int, this takes propertyID from the caller;
        /// propertyType is again the int form of ZalviRoPropertyType.
        /// </summary>
        [OperationContract]
        void RestoreProperty(string company, int propertyID, string propertyName, int propertyType, string propertyDesc, string propertyModel);

        /// <summary>
        /// This and GetADGroupAttrList take no arguments, not even a company, unlike every other
        /// operation here; PropertyADAttr in ZalviRoProperty_wcf is a single string.
        /// </summary>
        [OperationContract]
        string[] GetADUserAttrList();

        [OperationContract]
        string[] GetADGroupAttrList();

        [OperationContract]
        bool IsADUserProperty(string company, int propID);

        [OperationContract]
        bool IsADGroupProperty(string company, int propID);

        /// <summary>
        /// Returns a plain string, not ZalviRoPropertyValue_wcf, and takes user after propID, the
        /// reverse of GetUserPropertyByIDValue's order.
        /// </summary>
        [OperationContract]
        string GetADUserPropertyValue(string company, int propID, string user);

        [OperationContract]
        string GetADGroupPropertyValue(string company, int propID, string group);

        [OperationContract]
        string MigrateModelPropToSecureProp(string company, string propName, string propModel);
    }                
}
