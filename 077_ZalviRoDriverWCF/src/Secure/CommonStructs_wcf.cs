using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
 
namespace ZalviRo.Driver.WCF.Secure
{    
    #region types additionelles

#if OLDER_WCF_STRUCTS // an older copy with other member names; the one-struct file of the same name is built
    /// <summary>
    /// These structs go through DataContractSerializer by member name. Renaming a field or a type,
    /// or moving it to another CLR namespace, changes the wire contract that every client was built
    /// against.
    /// </summary>
    [DataContract]
    public struct CnDDDIPath_wcf
    {
        [DataMember]
        public string DDIAlias;

        [DataMember]
        public string PathUNC;
    }
#endif

#if OLDER_WCF_STRUCTS // an older copy with other member names; the one-struct file of the same name is built
    /// <summary>
    /// No member sets IsRequired or Order. A member missing from a message therefore arrives as its
    /// default (null, false or 0), and members go on the wire in alphabetical order, not source
    /// order.
    /// </summary>
    [DataContract]
    public struct CnDDDI_wcf
    {
        [DataMember]
        public string DDIAlias;

        [DataMember]
        public string DDICompany;

        [DataMember]
        public bool AllowDataAccess;

        [DataMember]
        public bool Locked;

        [DataMember]
        public int NumberMaximumOfUser;

        [DataMember]
        public string LoginId;

        /// <summary>
        /// Password is an ordinary string member. Any protection in transit comes from the binding,
        /// not from this type.
        /// </summary>
        [DataMember]
        public string Password;

        [DataMember]
        public bool UseUniqueIdAndPassword;

        [DataMember]
        public bool PreventUsersForChangeUserId;

        [DataMember]
        public bool AlwaysUseDDPPath;

        [DataMember]
        public int DDIID;

        [DataMember]
        public bool IsSecured;

        [DataMember]
        public string DDIGUID;

        [DataMember]
        public bool RunInServerProcess;

        [DataMember]
        public string CurrentUser;

        [DataMember]
        public string InProcUserGroup;
    }
#endif

#if OLDER_WCF_STRUCTS // an older copy with other member names; the one-struct file of the same name is built
    [DataContract]
    public struct CnDDDIInfos_wcf
    {
        [DataMember]
        public int DDIID;

        [DataMember]
        public string DDICompany;

        [DataMember]
        public string DDIAlias;

        [DataMember]
        public string DDIGUID;

        [DataMember]
        public bool PathFound;

        [DataMember]
        public bool OptPathFound;

        [DataMember]
        public string DDETLPath;

        [DataMember]
        public string DDDPPath;

        [DataMember]
        public bool IsDataSource;
    }
#endif

    /// <summary>
    /// Being structs, these values can never be null. An operation returning one cannot signal "not
    /// found" with null.
    /// </summary>
    [DataContract]
    public struct ZalviRoUser_wcf
    {
        [DataMember]
        public string UserName;

        [DataMember]
        public string UserCompany;

        [DataMember]
        public string UserLastName;

        [DataMember]
        public string UserPwd;

        [DataMember]
        public bool IsActive;

        [DataMember]
        public bool IsCal;
        
        [DataMember]
        public bool IsWebBuilderUser;
    }

    [DataContract]
    public struct ZalviRoUserExt
    {
        [DataMember]
        public string UserID;

        [DataMember]
        public string UserName;

        [DataMember]
        public string UserPwd;

        [DataMember]
        public bool IsActive;

        [DataMember]
        public bool IsCal;

        [DataMember]
        public bool IsWebBuilderUser;

        /// <summary>
        /// Groups can arrive null as well as empty, so readers need both checks.
        /// </summary>
        [DataMember]
        public List<string> Groups;
    }

    [DataContract]
    public struct ZalviRoGroup_wcf
    {
        [DataMember]
        public string GroupCompany;

        [DataMember]
        public string GroupName;

        [DataMember]
        public string GroupDescription;

        [DataMember]
        public bool IsSuperAdmin;

        [DataMember]
        public bool IsActive;
    }

    [DataContract]
    public struct ZalviRoGroupExt
    {
        [DataMember]
        public string GroupCompany;

        [DataMember]
        public string GroupName;

        [DataMember]
        public string GroupDescription;

        [DataMember]
        public bool IsSuperAdmin;

        [DataMember]
        public bool IsActive;

        [DataMember]
        public List<CnDDDIPathExt> DDIPaths;

        [DataMember]
        public List<ZalviRoMenuExt> Menus;

        [DataMember]
        public List<string> Users;
    }
         
    [DataContract]
    public struct ZalviRoMenu_wcf
    {
        [DataMember]
        public string Company;

        [DataMember]
        public int MenuID;

        [DataMember]
        public string MenuAlias;

        [DataMember]
        public string MenuPath;

        [DataMember]
        public int MenuType;
    }

    [DataContract]
    public struct ZalviRoMenuExt
    {
        [DataMember]
        public int MenuID;

        [DataMember]
        public string MenuAlias;
    }

    [DataContract]
    public struct CnDRSSFeed_wcf
    {
        [DataMember]
        public int RSSID;

        [DataMember]
        public DateTime PubDate;

        [DataMember]
        public string Link;

        [DataMember]
        public string Title;

        [DataMember]
        public string Description;

        [DataMember]
        public string ImageURL;

        [DataMember]
        public string Category;

        [DataMember]
        public string Company;

        /// <summary>
        /// Users and Groups are single strings here, while GetUserRSSFeeds takes groups as
        /// string[].
        /// </summary>
        [DataMember]
        public string Users;

        [DataMember]
        public string Groups;

        [DataMember]
        public bool Browsed;

        [DataMember]
        public bool Hidden;
    }

#if OLDER_WCF_STRUCTS // an older copy with other member names; the one-struct file of the same name is built
    [DataContract]
    public struct ZalviRoExport
    {
        [DataMember]
        public int ExportID;

        [DataMember]
        public string Title;

        [DataMember]
        public string QueryString;

        [DataMember]
        public string BaseQS;

        [DataMember]
        public string ExportType;

        [DataMember]
        public DateTime DispDateTime;
    }
#endif

    [DataContract]
    public struct CnDWPFile
    {
        [DataMember]
        public string Title;

        [DataMember]
        public string QueryString;

        [DataMember]
        public string FileType;

        [DataMember]
        public DateTime DispDateTime;
    }

    [DataContract]
    public struct ZalviRoHomePage_wcf
    {
        [DataMember]
        public string Company;

        [DataMember]
        public string UserID;

        [DataMember]
        public string Title;

        [DataMember]
        public string URL;

        [DataMember]
        public int Position;

        [DataMember]
        public string Target;

        [DataMember]
        public bool Display;

        [DataMember]
        public string Thumbnail;

        [DataMember]
        public string PageType;
    }

    [DataContract]
    public struct ZalviRoProperty_wcf
    {
        [DataMember]
        public int PropertyID;

        [DataMember]
        public string PropertyCompany;

        [DataMember]
        public string PropertyName;

        [DataMember]
        public string PropertyModel;

        /// <summary>
        /// PropertyType is a plain int on the wire. Its values line up with ZalviRoPropertyType's
        /// declaration order.
        /// </summary>
        [DataMember]
        public int PropertyType;

        [DataMember]
        public string PropertyDesc;

        [DataMember]
        public string PropertyValue;

        [DataMember]
        public string PropertyADAttr;
    }    

    /// <summary>
    /// No member has an explicit value, so they number from 0 in order: String = 0, Date = 2,
    /// Timestamp = 4, ADUserProp = 6, ADGroupProp = 7. Inserting or reordering a member shifts
    /// every later number and changes the meaning of ints already stored or sent.
    /// </summary>
    public enum ZalviRoPropertyType
    {
        String,
        Numeric,
        Date,
        Time,
        Timestamp,
        Unknown,
        ADUserProp,
        ADGroupProp
    }

    public struct ZalviRoPropertyValue_wcf
    {
        [DataMember]
        public int PropertyID;

        [DataMember]
        public string Company;

        [DataMember]
        public string ItemID;

        [DataMember]
        public string PropertyValue;
    }

    [DataContract]
    public struct ZalviRoRightInfos_wcf
    {
        [DataMember]
        public int RightID;

        [DataMember]
        public string RightName;

        [DataMember]
        public string Description;

        /// <summary>
        /// ResourcesType and ResourcesTypeStr are serialized independently. Nothing in this type
        /// keeps them in agreement.
        /// </summary>
        [DataMember]
        public string[] ResourcesType;

        [DataMember]
        public string ResourcesTypeStr;
    }

    [DataContract]
    public struct ZalviRoRight_wcf
    {
        [DataMember]
        public int RightID;

        [DataMember]
        public string Company;

        [DataMember]
        public string RightName;

        [DataMember]
        public string ItemID;

        [DataMember]
        public string Action;

        /// <summary>
        /// Resources and ResourcesStr travel separately. Setting one leaves the other as sent.
        /// </summary>
        [DataMember]
        public string[] Resources;

        [DataMember]
        public string ResourcesStr;
    }
    
#if OLDER_WCF_STRUCTS // an older copy with other member names; the one-struct file of the same name is built
    [DataContract]
    public struct CnDDSLogin_wcf
    {
        [DataMember]
        public string Company;

        [DataMember]
        public string UserID;

        [DataMember]
        public string DSAlias; 

        [DataMember]
        public string DSLogin;

        [DataMember]
        public string DSPwd;
    }
#endif

    [DataContract]
    public struct ZalviRoGroupMenuLnk_wcf
    {
        [DataMember]
        public string Company;

        [DataMember]
        public string GroupName; 

        [DataMember]
        public int MenuID;
    }

    [DataContract]
    public struct ZalviRoUserGroupLnk_wcf
    {
        [DataMember]
        public string Company;

        [DataMember]
        public string GroupName;

        [DataMember]
        public string UserID;
    }
    #endregion
}
