/*
 * Declares the COM-visible types of the security layer: an enum of secure tables, record
 * interfaces for companies, groups, users, DDIs, menus, rights, properties, home pages and RSS
 * items, and management contracts for companies and DDIs. Each type carries a fixed GUID that COM
 * clients bind to. The record interfaces are what management calls return. For example,
 * ZalviroGroupsManagement returns IZalviRoGroup and ICnDDDIPath arrays built from service records.
 * Each management contract pairs its data calls with CheckConnection and InitConnection.
 */
namespace ZalviRo.Driver.Interop.Secure
{
	using ZalviRo.Driver.WCF;
	using ZalviRo.Driver.WCF.Secure;
	using System;
	using System.Runtime.InteropServices;
	using System.ServiceModel;

	#region enum
	/// <summary>
	/// Values run explicitly from 1 to 14 with no zero member, so default(DBSecureTable) is 0 and
	/// matches no name. Keep the existing numbers when adding members, because COM callers see the
	/// numbers.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("4080D17B-88B7-429F-BE50-1FBE461230A6")]
	public enum DBSecureTable
	{
		DataDomainPath = 1,
		DDI = 2,
		Passwords = 3,
		UserDomainLinks = 4,
		UserDomains = 5,
		Users = 6,
		Menus = 7,
		MenuLinks = 8,
		ModelParam = 9,
		ModelParamUserValues = 10,
		ModelParamGroupValues = 11,
		Rights = 12,
		RightUserValues = 13,
		RightGroupValues = 14
	}
	#endregion
	#region Interface
	/// <summary>
	/// GetCompanies returns these records, and the other ICompaniesManagement calls take the
	/// company name as a plain string.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("C41C3F48-1684-43CB-BB4C-898CD5780C8E")]
	public interface IZalviRoCompany
	{
		string CompanyName
		{
			get;
			set;
		}
		bool IsActive
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Each setting passed to AddNewDDI and UpdateDDI has a member here in the same order, with
	/// DDICompany standing for the company argument. A GetDDI result can therefore be passed back
	/// field by field.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("6777AE4B-3040-4D3E-9E91-607FE19F46F9")]
	public interface ICnDDDI
	{
		string DDIAlias { get; set; }

		string DDICompany { get; set; }

		bool AllowDA { get; set; }

		bool Locked { get; set; }

		int NbMaxUser { get; set; }

		string UserID { get; set; }

		string Pwd { get; set; }

		bool UseUniqueIDPwd { get; set; }

		bool PreventUsrChgID { get; set; }

		bool ALWAYSUSEDDP { get; set; }

		int DDIID { get; set; }

		bool bSecured { get; set; }

		bool RunInServerProcess { get; set; }

		bool UseWindowsProcess { get; set; }
	}

	/// <summary>
	/// This is the summary form returned by GetSecuredDDIs. It has no credentials or process
	/// options, but it carries a Provider that ICnDDDI lacks.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("749B43EF-1202-4CBB-AB1D-EA691CB911FE")]
	public interface ICnDDDIInfos
	{
		string DDIAlias
		{
			get;
			set;
		}
		bool IsSecured
		{
			get;
			set;
		}
		int DDIID
		{
			get;
			set;
		}
		string Provider { get; set; }
	}

	/// <summary>
	/// ZalviroGroupsManagement fills all four members in GetGroupDDIPaths. In SetGroupDDIPaths it
	/// reads only Company, DDIAlias and DDIPath, so GroupName is ignored on that path.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("0091B6C3-560E-4FFC-A5E0-C0D93F9B95CE")]
	public interface ICnDDDIPath
	{
		string Company
		{
			get;
			set;
		}
		string GroupName
		{
			get;
			set;
		}
		string DDIAlias
		{
			get;
			set;
		}
		string DDIPath { get; set; }
	}

	/// <summary>
	/// No method in these contracts returns or takes this type.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("BE5DEA2C-3A19-4B18-984C-18CA826813D0")]
	public interface ICnDDSLogin
	{
		string Company { get; set; }

		string UserID { get; set; }

		string Datasource { get; set; }

		string DSLogin { get; set; }

		string DSPassword { get; set; }
	}

	/// <summary>
	/// GroupID carries the group name: UpdateGroup copies it into the service record's GroupName.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("3C922B7C-68D0-43C7-A802-3195DA6D6249")]
	public interface IZalviRoGroup
	{
		string GroupCompany
		{
			get;
			set;
		}
		string GroupID { get; set; }
		string GroupDescription
		{
			get;
			set;
		}
		bool IsSuperAdmin
		{
			get;
			set;
		}
		bool IsActive { get; set; }
	}

	/// <summary>
	/// This holds the same four values as ICnDDDIPath, with GroupID in place of GroupName.
	/// GetAllGroupDDIPathLinks builds it from the same service record type that GetGroupDDIPaths
	/// uses.
	/// </summary>
	[ComVisible(true)]
	[Guid("79771EEB-A8F9-458E-B931-BEB0F592F66A")]
	public interface IZalviRoGroupDDIPathLnk
	{
		string Company
		{
			get;
			set;
		}
		string GroupID
		{
			get;
			set;
		}
		string DDIAlias
		{
			get;
			set;
		}
		string DDIPath { get; set; }
	}

	/// <summary>
	/// Represents one group-to-menu link keyed by the numeric MenuID, as returned by
	/// GetAllGroupMenuLinks.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("DCA62CE6-B336-40C1-BEB8-12212825F58C")]
	public interface IZalviRoGroupMenuLnk
	{
		string Company
		{
			get;
			set;
		}
		string GroupID
		{
			get;
			set;
		}
		int MenuID
		{
			get;
			set;
		}
	}

	[ComVisible(true)]
	[GuidAttribute("DCB25D9B-F24E-4DFA-A31B-1808FAF38519")]
	public interface IZalviRoHomePage
	{
		string Company
		{
			get;
			set;
		}
		string UserID
		{
			get;
			set;
		}
		string Title
		{
			get;
			set;
		}
		string URL
		{
			get;
			set;
		}
		int Position
		{
			get;
			set;
		}
		string Target
		{
			get;
			set;
		}
		bool Display
		{
			get;
			set;
		}
		string Thumbnail { get; set; }
	}

	/// <summary>
	/// MenuID is the number taken by the ByID group methods and GetMenuGroups. The other group menu
	/// methods take a menu name instead.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("35BAFACC-AC68-4F3D-BD48-9DF53408EFD3")]
	public interface IZalviRoMenu
	{
		string MenuCompany
		{
			get;
			set;
		}
		int MenuID
		{
			get;
			set;
		}
		string MenuAlias
		{
			get;
			set;
		}
		string MenuPath
		{
			get;
			set;
		}
		int MenuType
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Shares PropertyID with IZalviRoPropertyValue, which holds a value for each Company and
	/// ItemID.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("87E77AF3-A401-4FAF-B0CD-E8E54CA1DB80")]
	public interface IZalviRoProperty
	{
		int PropertyID
		{
			get;
			set;
		}
		string PropertyCompany
		{
			get;
			set;
		}
		string PropertyName
		{
			get;
			set;
		}
		int PropertyType
		{
			get;
			set;
		}
		string PropertyModel
		{
			get;
			set;
		}

		string PropertyDesc
		{
			get;
			set;
		}

		string PropertyValue
		{
			get;
			set;
		}

		string PropertyADAttr
		{
			get;
			set;
		}
	}

	[ComVisible(true)]
	[GuidAttribute("8D112626-27D8-4D06-9351-C07BAAE4D53F")]
	public interface IZalviRoPropertyValue
	{
		int PropertyID
		{
			get;
			set;
		}
		string Company
		{
			get;
			set;
		}
		string ItemID
		{
			get;
			set;
		}
		string PropertyValue
		{
			get;
			set;
		}
	}

	[ComVisible(true)]
	[GuidAttribute("E515B70D-4657-438E-B669-5304B58E6BBD")]
	public interface ICnDRSSFeed
	{
		int RSSID
		{
			get;
			set;
		}
		DateTime PubDate
		{
			get;
			set;
		}
		string Link
		{
			get;
			set;
		}
		string Title
		{
			get;
			set;
		}
		string Description
		{
			get;
			set;
		}
		string ImageURL
		{
			get;
			set;
		}
		string Category
		{
			get;
			set;
		}
		string Company
		{
			get;
			set;
		}
		string Groups
		{
			get;
			set;
		}
		bool Browsed
		{
			get;
			set;
		}
		bool Hidden
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Resources and ResourcesStr are separate properties, and the interface does not tie them
	/// together, so each implementation decides how they relate.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("945227DE-5653-4E1D-9FDA-3D822413DA1E")]
	public interface IZalviRoRight
	{
		int RightID
		{
			get;
			set;
		}
		string Company
		{
			get;
			set;
		}
		string ItemID
		{
			get;
			set;
		}
		string RightName
		{
			get;
			set;
		}
		string Action
		{
			get;
			set;
		}
		string[] Resources
		{
			get;
			set;
		}
		string ResourcesStr
		{
			get;
			set;
		}
	}

	/// <summary>
	/// This has the same array-and-string pair as IZalviRoRight, here for resource types.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("969F5F93-9C10-4823-87F7-0209AA57B3E3")]
	public interface IZalviRoRightInfos
	{
		int RightID
		{
			get;
			set;
		}
		string RightName
		{
			get;
			set;
		}
		string Description
		{
			get;
			set;
		}
		string[] ResourcesType { get; set; }
		string ResourcesTypeStr
		{
			get;
			set;
		}
	}

	[ComVisible(true)]
	[GuidAttribute("4604C82E-31C6-4494-ACAD-FD9F144B9C05")]
	public interface IZalviRoUser
	{
		string UserID
		{
			get;
			set;
		}
		string UserCompany
		{
			get;
			set;
		}
		string UserLastName
		{
			get;
			set;
		}
		string UserPwd
		{
			get;
			set;
		}
		bool IsActive
		{
			get;
			set;
		}
		bool IsCal
		{
			get;
			set;
		}
		bool IsWebBuilderUser
		{
			get;
			set;
		}
	}

	[ComVisible(true)]
	[GuidAttribute("AD63F0C7-2FA7-434C-AC94-11B3FBA15A29")]
	public interface IZalviRoUserGroupLnk
	{
		string Company
		{
			get;
			set;
		}
		string UserID
		{
			get;
			set;
		}
		string GroupID
		{
			get;
			set;
		}
	}

	[ComVisible(true), Guid("CF8D301E-44D3-4F4C-8EC9-A06D665E4EBD")]
	public interface ICompaniesManagement
	{
		/// <summary>
		/// These connect calls have the same shape as in ZalviroGroupsManagement, where only
		/// InitConnection attaches dvUser and cnxId to the channel.
		/// </summary>
		[ComVisible(true)]
		void CheckConnection(string dvUser);
		[ComVisible(true)]
		void InitConnection(string dvUser, string cnxId);
		[ComVisible(true)]
		IZalviRoCompany[] GetCompanies();
		[ComVisible(true)]
		void AddNewCompany(string companyName, bool bActive);
		[ComVisible(true)]
		bool RemoveCompany(string companyName);
		[ComVisible(true)]
		void RenameCompany(string oldCompanyName, string newCompanyName);
		[ComVisible(true)]
		void SetCompanyIsActive(string company, bool bActive);
	}
	// pour l'intercop il faut rendre la classe vissible aussi 
	// ainsi que l'iInterface
	[ComVisible(true), Guid("0602ABFF-07D7-4D39-96AC-B409E574DF39")]
	public interface IDDIsManagement
	{
		[ComVisible(true)]
		void CheckConnection(string dvUser);
		[ComVisible(true)]
		void InitConnection(string dvUser, string cnxId);
		/// <summary>
		/// bIncludeInternalDDIs selects whether internal DDIs are listed. GetAllDDIs and
		/// GetSecuredDDIs take no such flag.
		/// </summary>
		[ComVisible(true)]
		string[] GetAllDDIAliases(string company, bool bIncludeInternalDDIs);
		[ComVisible(true)]
		ICnDDDI[] GetAllDDIs(string company);
		[ComVisible(true)]
		string[] GetSecuredDDIAliases(string company, bool bIncludeInternalDDIs);
		[ComVisible(true)]
		ICnDDDIInfos[] GetSecuredDDIs(string company);
		[ComVisible(true)]
		void AddNewDDI(string company, string ddiAlias, bool allowDA, bool locked, int nbMaxUser, string userID, string pwd, bool useUniqueIDPwd, bool preventUsrChgID, bool alwaysUseDDP, int ddiid, bool isSecured, bool runInServerProcess, bool useWindowsProcess);
		/// <summary>
		/// Takes the AddNewDDI settings, with newDDIAlias added after ddiAlias, so the alias used
		/// to look up the DDI and the alias to store are passed separately.
		/// </summary>
		[ComVisible(true)]
		void UpdateDDI(string company, string ddiAlias, string newDDIAlias, bool allowDA, bool locked, int nbMaxUser, string userID, string pwd, bool useUniqueIDPwd, bool preventUsrChgID, bool alwaysUseDDP, int ddiid, bool isSecured, bool runInServerProcess, bool useWindowsProcess);
		[ComVisible(true)]
		bool RemoveDDI(string company, string AliasDDI);
		[ComVisible(true)]
		ICnDDDI GetDDI(string company, string AliasDDI);
		[ComVisible(true)]
		bool DDIExists(string company, string AliasDDI);
		/// <summary>
		/// Returns ICnDDDIPath entries for one DDI alias, the same type that
		/// ZalviroGroupsManagement returns for a group.
		/// </summary>
		[ComVisible(true)]
		ICnDDDIPath[] GetDDIPaths(string company, string AliasDDI);
	}
	#endregion
}
