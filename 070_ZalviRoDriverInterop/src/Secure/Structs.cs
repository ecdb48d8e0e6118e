namespace ZalviRo.Driver.Interop.Secure {

	#region Usings
	using System;
	using System.Runtime.InteropServices;
	#endregion

	//Contains all Secure Table related interop structs and enums

	#region Enums

	[ComVisible(true), Guid("4080D17B-88B7-429F-BE50-1FBE461230A6")]
	public enum DBSecureTable : Int32 {
		/// <summary>
		/// Numbering starts at 1, so default(DBSecureTable), which is 0, matches no table. COM
		/// callers send these numbers, so keep them stable.
		/// </summary>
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

		/// <summary>
		/// Rights follow the ModelParam layout: one definition table plus one value table for users
		/// and one for groups.
		/// </summary>
		Rights = 12,
		RightUserValues = 13,
		RightGroupValues = 14
	}

	#endregion

	#region Inerfaces

	/// <summary>
	/// Company maps to CompanyName. Other rows name their company by this string.
	/// </summary>
	[ComVisible(true), Guid("C41C3F48-1684-43CB-BB4C-898CD5780C8E")]
	public interface IZalviRoCompany {
		//  DSCompanies table has 2 fields: Company, IsActive
		string CompanyName { get; set; }
		bool IsActive { get; set; }
	}

	/// <summary>
	/// The listed table has 16 columns, but only 14 properties exist: UseInternalService and
	/// LnkSolution have none. Company is DDICompany, AlwaysUseDDP is ALWAYSUSEDDP and IsSecured is
	/// bSecured. AddNewDDI and UpdateDDI take these values in this same order, so a new column
	/// means changing both signatures.
	/// </summary>
	[ComVisible(true), Guid("6777AE4B-3040-4D3E-9E91-607FE19F46F9")]
	public interface ICnDDDI {
		//	DSProcesses2 table has 16 fields:
		//		Company, DDIAlias, AllowDA, Locked, NbMaxUser, UserID, Pwd, UseUniqueIDPwd,
		//		PreventUsrChgID, AlwaysUseDDP, DDIID, IsSecured, UseInternalService, RunInServerProcess, LnkSolution, UseWindowsProcess
		string DDIAlias { get; set; }
		string DDICompany { get; set; }
		bool AllowDA { get; set; }
		bool Locked { get; set; }
		Int32 NbMaxUser { get; set; }
		string UserID { get; set; }
		string Pwd { get; set; }
		bool UseUniqueIDPwd { get; set; }
		bool PreventUsrChgID { get; set; }
		bool ALWAYSUSEDDP { get; set; }
		Int32 DDIID { get; set; }
		bool bSecured { get; set; }
		bool RunInServerProcess { get; set; }
		bool UseWindowsProcess { get; set; }
	}

	/// <summary>
	/// This is the short form returned by GetSecuredDDIs. Here the secured flag is IsSecured, where
	/// ICnDDDI calls it bSecured. Provider has no counterpart in ICnDDDI.
	/// </summary>
	[ComVisible(true), Guid("749B43EF-1202-4CBB-AB1D-EA691CB911FE")]
	public interface ICnDDDIInfos {
		string DDIAlias { get; set; }
		bool IsSecured { get; set; }
		Int32 DDIID { get; set; }

		// Added for Salesforce support
		string Provider { get; set; }
	}

	/// <summary>
	/// This holds the same four values as IZalviRoGroupDDIPathLnk, but with GroupName where that
	/// type has GroupID. SetGroupDDIPaths takes this type, while GetAllGroupDDIPathLinks returns
	/// the other.
	/// </summary>
	[ComVisible(true), Guid("0091B6C3-560E-4FFC-A5E0-C0D93F9B95CE")]
	public interface ICnDDDIPath {
		//	DSDataDomainPaths table has 4 fields: Company, GroupName, DDIAlias, DDIPath
		string Company { get; set; }
		string GroupName { get; set; }
		string DDIAlias { get; set; }
		string DDIPath { get; set; }
	}

	[ComVisible(true), Guid("BE5DEA2C-3A19-4B18-984C-18CA826813D0")]
	public interface ICnDDSLogin {
		//	DSDataSourceLogin table has 5 fields: Company, UserID, DataSource, DSLogin, DSPassword
		string Company { get; set; }
		string UserID { get; set; }

		//	Don't know how to mapping this to DDI...
		//	I have 6 DDI with team_c DataSource only and for each DDI I need a distinct DataSourceLogin user
		//	so I will use DataSource field like the DDI alias field and not the real DataSource...
		string Datasource { get; set; }
		string DSLogin { get; set; }
		string DSPassword { get; set; }
	}

	/// <summary>
	/// Company maps to GroupCompany. LnkSolution is listed in the table but has no property.
	/// </summary>
	[ComVisible(true), Guid("3C922B7C-68D0-43C7-A802-3195DA6D6249")]
	public interface IZalviRoGroup {
		//	DSGroups table has 6 fields:
		//		Company, GroupID, GroupDescription, IsSuperAdmin, IsActive
		//		LnkSolution
		string GroupCompany { get; set; }
		string GroupID { get; set; }
		string GroupDescription { get; set; }
		bool IsSuperAdmin { get; set; }
		bool IsActive { get; set; }
	}

	/// <summary>
	/// There is one row per group and DDI path pair, so a group granted three paths on the same DDI
	/// has three rows.
	/// </summary>
	[ComVisible(true), Guid("79771EEB-A8F9-458E-B931-BEB0F592F66A")]
	public interface IZalviRoGroupDDIPathLnk {
		//	DSGroupDataDomainPathLinks table has 4 fields:
		//		Company, GroupID, DDIAlias, DDIPath
		//		LnkSolution
		string Company { get; set; }
		string GroupID { get; set; }
		string DDIAlias { get; set; }
		string DDIPath { get; set; }
	}

	/// <summary>
	/// Locked, Active and LnkSolution are not exposed. Links here hold the numeric MenuID, while
	/// SetGroupMenus, AddMenuToGroup and RemoveMenuFromGroup identify menus by name.
	/// </summary>
	[ComVisible(true), Guid("DCA62CE6-B336-40C1-BEB8-12212825F58C")]
	public interface IZalviRoGroupMenuLnk {
		//	DSGroupMenuLinks table has 6 fields:
		//		Company, GroupID, MenuID,
		//		Locked, Active, LnkSolution
		string Company { get; set; }
		string GroupID { get; set; }
		int MenuID { get; set; }
	}

	/// <summary>
	/// Position is a plain int here. AddHomePage accepts int? for it, while RestoreHomePage
	/// requires a value.
	/// </summary>
	[ComVisible(true), Guid("DCB25D9B-F24E-4DFA-A31B-1808FAF38519")]
	public interface IZalviRoHomePage {
		/// <summary>
		/// Nom de la company
		/// </summary>
		string Company { get; set; }
		/// <summary>
		/// Nom de l'utilisateur.
		/// </summary>
		string UserID { get; set; }
		/// <summary>
		/// Titre de la favorite Web.
		/// </summary>
		string Title { get; set; }
		/// <summary>
		/// URL de la favorite Web.
		/// </summary>
		string URL { get; set; }
		/// <summary>
		/// Position de la favorite Web pour l'utilisateur.
		/// </summary>
		int Position { get; set; }

		/// <summary>
		/// Champ non utilisé.
		/// </summary>
		string Target { get; set; }

		/// <summary>
		/// Indicateur de la visibilité de l'item.
		/// </summary>
		bool Display { get; set; }

		/// <summary>
		/// Nom du fichier image d'apercu de l'item ou 'GENERIC'.
		/// </summary>
		string Thumbnail { get; set; }
	}

	/// <summary>
	/// Locked and LnkSolution are not exposed. MenuID is the key used by most IMenusManagement
	/// calls; only GetMenuByAlias looks a menu up by MenuAlias.
	/// </summary>
	[ComVisible(true), Guid("35BAFACC-AC68-4F3D-BD48-9DF53408EFD3")]
	public interface IZalviRoMenu {
		//	DSHMenu table has 7 fields: Company, MenuID, MenuAlias, MenuPath, Locked, MenuType, LnkSolution
		string MenuCompany { get; set; }
		Int32 MenuID { get; set; }
		string MenuAlias { get; set; }
		string MenuPath { get; set; }
		Int32 MenuType { get; set; }
	}

	/// <summary>
	/// PropertyValue and PropertyADAttr are not among the listed columns. PropertyODBCAttr and
	/// LnkSolution have no property of that name.
	/// </summary>
	[ComVisible(true), Guid("87E77AF3-A401-4FAF-B0CD-E8E54CA1DB80")]
	public interface IZalviRoProperty {
		//	DSModelParam table has 7 fields: Company, PropertyID, PropertyName, PropertyType, PropertyModel, PropertyDesc , PropertyODBCAttr, LnkSolution
		Int32 PropertyID { get; set; }
		string PropertyCompany { get; set; }
		string PropertyName { get; set; }
		Int32 PropertyType { get; set; }
		string PropertyModel { get; set; }
		string PropertyDesc { get; set; }
		string PropertyValue { get; set; }
		string PropertyADAttr { get; set; }
	}

	/// <summary>
	/// One type serves both value tables. ItemID names a user or a group depending on which table
	/// the row belongs to. Company is not among the listed columns.
	/// </summary>
	[ComVisible(true), Guid("8D112626-27D8-4D06-9351-C07BAAE4D53F")]
	public interface IZalviRoPropertyValue {
		//	DSModelParamUserValue table has 3 fields: ItemID, PropertyID, PropertyValue
		//	DSModelParamGroupValue table has 3 fields: ItemID, PropertyID, PropertyValue
		Int32 PropertyID { get; set; }
		string Company { get; set; }
		string ItemID { get; set; }
		string PropertyValue { get; set; }
	}

	/// <summary>
	/// Groups is a single string with ';' between names: the groups Sales and HR give "Sales;HR".
	/// </summary>
	[ComVisible(true), Guid("E515B70D-4657-438E-B669-5304B58E6BBD")]
	public interface ICnDRSSFeed {
		/// <summary>
		/// ID du message dans la table.
		/// </summary>
		Int32 RSSID { get; set; }
		/// <summary>
		/// Date de publication.
		/// </summary>
		DateTime PubDate { get; set; }
		/// <summary>
		/// Lien web du lien avec le portail 2.0.
		/// </summary>
		string Link { get; set; }
		/// <summary>
		/// Titre de la rubrique.
		/// </summary>
		string Title { get; set; }
		/// <summary>
		/// Description de la rubrique.
		/// </summary>
		string Description { get; set; }
		/// <summary>
		/// URL de l'icone de la rubrique.
		/// </summary>
		string ImageURL { get; set; }
		/// <summary>
		/// Catégorie (champ non utilisé, à null).
		/// </summary>
		string Category { get; set; }
		string Company { get; set; }
		/// <summary>
		/// Groupe concernés, ";" comme séparateur
		/// </summary>
		string Groups { get; set; }
		/// <summary>
		/// Marqueur pour message lu ou non
		/// </summary>
		bool Browsed { get; set; }
		/// <summary>
		/// Marqueur pour ne plus voir une notification
		/// </summary>
		bool Hidden { get; set; }
	}

	/// <summary>
	/// Resources and ResourcesStr give the resource list in two forms, as IZalviRoRightInfos does
	/// with ResourcesType and ResourcesTypeStr. When setting one, set the other to the same list.
	/// </summary>
	[ComVisible(true), Guid("945227DE-5653-4E1D-9FDA-3D822413DA1E")]
	public interface IZalviRoRight {
		Int32 RightID { get; set; }

		string Company { get; set; }
		string ItemID { get; set; }
		string RightName { get; set; }
		string Action { get; set; }
		string[] Resources { get; set; }
		string ResourcesStr { get; set; }
	}

	[ComVisible(true), Guid("969F5F93-9C10-4823-87F7-0209AA57B3E3")]
	public interface IZalviRoRightInfos {
		Int32 RightID { get; set; }
		string RightName { get; set; }
		string Description { get; set; }
		string[] ResourcesType { get; set; }
		string ResourcesTypeStr { get; set; }
	}

	/// <summary>
	/// Company maps to UserCompany and Pwd to UserPwd. IsCal and IsWebBuilderUser are not among the
	/// listed columns, and LnkSolution has no property.
	/// </summary>
	[ComVisible(true), Guid("4604C82E-31C6-4494-ACAD-FD9F144B9C05")]
	public interface IZalviRoUser {
		//	DSUsers table has 6 fields: Company, UserID, UserLastName, Pwd, IsActive, LnkSolution
		string UserID { get; set; }
		string UserCompany { get; set; }
		string UserLastName { get; set; }
		string UserPwd { get; set; }
		bool IsActive { get; set; }
		// Calendar User functionality
		bool IsCal { get; set; }
		bool IsWebBuilderUser { get; set; }
	}

	/// <summary>
	/// There is one row per membership, so a user in two groups appears in two rows.
	/// </summary>
	[ComVisible(true), Guid("AD63F0C7-2FA7-434C-AC94-11B3FBA15A29")]
	public interface IZalviRoUserGroupLnk {
		//	DSUserGroupLinks table has 4 fields: Company, GroupID, UserID, LnkSolution
		string Company { get; set; }
		string UserID { get; set; }
		string GroupID { get; set; }
	}

	/// <summary>
	/// CheckConnection and InitConnection repeat on every management interface, so each interface
	/// can be set up on its own.
	/// </summary>
	[ComVisible(true), Guid("CF8D301E-44D3-4F4C-8EC9-A06D665E4EBD")]
	public interface ICompaniesManagement {
		#region #BC3090 : new SOAP methods

		/// <summary>
		/// check connection
		/// </summary>
		[ComVisible(true)]
		void CheckConnection(string dvUser);

		[ComVisible(true)]
		/// <summary>
		/// init connection
		/// </summary>
		void InitConnection(string dvUser, string cnxId);

		[ComVisible(true)]
		/// <summary>
		/// Get all companies
		/// </summary>
		IZalviRoCompany[] GetCompanies();

		/// <summary>
		/// add new company
		/// </summary>
		[ComVisible(true)]
		void AddNewCompany(string companyName, bool bActive);

		/// <summary>
		/// Remove company
		/// </summary>
		[ComVisible(true)]
		bool RemoveCompany(string companyName);

		/// <summary>
		/// rename company
		/// </summary>
		[ComVisible(true)]
		void RenameCompany(string oldCompanyName, string newCompanyName);

		/// <summary>
		/// Set company as active of and inactive
		/// </summary>
		[ComVisible(true)]
		void SetCompanyIsActive(string company, bool bActive);
		#endregion
	}

	/// <summary>
	/// A DDI is identified by the company plus its alias. AliasDDI and ddiAlias both carry that
	/// alias.
	/// </summary>
	[ComVisible(true), Guid("0602ABFF-07D7-4D39-96AC-B409E574DF39")]
	public interface IDDIsManagement {
		#region #BC3090 : new SOAP methods

		/// <summary>
		/// check connection
		/// </summary>
		[ComVisible(true)]
		void CheckConnection(string dvUser);
		#endregion

		[ComVisible(true)]
		/// <summary>
		/// init connection
		/// </summary>
		void InitConnection(string dvUser, string cnxId);

		[ComVisible(true)]
		string[] GetAllDDIAliases(string company, bool bIncludeInternalDDIs);

		[ComVisible(true)]
		ICnDDDI[] GetAllDDIs(string company);

		[ComVisible(true)]
		string[] GetSecuredDDIAliases(string company, bool bIncludeInternalDDIs);

		[ComVisible(true)]
		ICnDDDIInfos[] GetSecuredDDIs(string company);

		[ComVisible(true)]
		void AddNewDDI(string company, string ddiAlias, bool allowDA, bool locked, Int32 nbMaxUser,
			string userID, string pwd, bool useUniqueIDPwd, bool preventUsrChgID, bool alwaysUseDDP,
			Int32 ddiid, bool isSecured, bool runInServerProcess, bool useWindowsProcess);

		/// <summary>
		/// ddiAlias selects the existing DDI and newDDIAlias is the alias it ends up with. Passing
		/// the same value keeps the alias.
		/// </summary>
		[ComVisible(true)]
		void UpdateDDI(string company, string ddiAlias, string newDDIAlias, bool allowDA,
			bool locked, Int32 nbMaxUser, string userID, string pwd, bool useUniqueIDPwd,
			bool preventUsrChgID, bool alwaysUseDDP,
			Int32 ddiid, bool isSecured, bool runInServerProcess, bool useWindowsProcess);

		[ComVisible(true)]
		bool RemoveDDI(string company, string AliasDDI);

		[ComVisible(true)]
		ICnDDDI GetDDI(string company, string AliasDDI);

		[ComVisible(true)]
		bool DDIExists(string company, string AliasDDI);

		[ComVisible(true)]
		ICnDDDIPath[] GetDDIPaths(string company, string AliasDDI);
	}

	[ComVisible(true), Guid("D52DE11F-C30A-49BE-919E-1908D6EC4BCC")]
	public interface IGroupsManagement {
		#region #BC3090 : new SOAP methods

		/// <summary>
		/// check connection
		/// </summary>
		[ComVisible(true)]
		void CheckConnection(string dvUser);
		#endregion

		[ComVisible(true)]
		/// <summary>
		/// init connection
		/// </summary>
		void InitConnection(string dvUser, string cnxId);

		[ComVisible(true)]
		IZalviRoGroup[] GetGroups(string company);

		[ComVisible(true)]
		string[] GetActiveGroups(string company);

		[ComVisible(true)]
		IZalviRoGroup GetGroup(string company, string groupName);

		[ComVisible(true)]
		bool GroupExists(string company, string groupName);

		[ComVisible(true)]
		void AddNewGroup(string company, string groupName, bool bActive, bool bAdmin, string description);

		/// <summary>
		/// groupname selects the group and newGroupname is its resulting name. Passing the same
		/// value keeps the name.
		/// </summary>
		[ComVisible(true)]
		void UpdateGroup(string company, string groupname, string newGroupname, string description, bool IsActive, bool IsAdmin);

		[ComVisible(true)]
		bool RemoveGroup(string company, string groupName);

		[ComVisible(true)]
		ICnDDDIPath[] GetGroupDDIPaths(string company, string groupName);

		[ComVisible(true)]
		IZalviRoGroupDDIPathLnk[] GetAllGroupDDIPathLinks(string company, bool bIncludeInternalDDIs);

		/// <summary>
		/// Add a link from a group to a DDIPath
		/// Note: group is identified by its groupname in context of the company
		/// </summary>
		[ComVisible(true)]
		void AddDDIPathToGroup(string company, string groupName, string DDIAlias, string DDIPath);

		[ComVisible(true)]
		bool RemoveDDIPathFromGroup(string company, string groupName, string DDIAlias, string DDIPath);

		[ComVisible(true)]
		void SetGroupDDIPaths(string company, string groupName, ICnDDDIPath[] ddiPaths);

		[ComVisible(true)]
		string[] GetGroupMenus(string company, string groupName);

		[ComVisible(true)]
		string[] GetMenuGroups(string company, int menuID);

		[ComVisible(true)]
		IZalviRoGroupMenuLnk[] GetAllGroupMenuLinks(string company);

		[ComVisible(true)]
		void SetGroupMenus(string company, string groupName, string[] menus);

		[ComVisible(true)]
		void AddMenuToGroup(string company, string groupName, string menuName);

		[ComVisible(true)]
		void AddMenuByIDToGroup(string company, string groupName, int menuID);

		
		#region #BC3127
		[ComVisible(true)]
		void RestoreMenuLink(string company, string groupID, int menuID);
		#endregion

		/// <summary>
		/// Remove a link from a group to a menu.
		/// </summary>
		/// <param name="company">Le nom de la company</param>
		/// <param name="groupName">Le nom du groupe de sécurité</param>
		/// <param name="menuName">Le nom du menu</param>
		/// <returns>`true` si le menu a été retiré du groupe de sécurité, `false` sinon.</returns>
		[ComVisible(true)]
		bool RemoveMenuFromGroup(string company, string groupName, string menuName);

		[ComVisible(true)]
		bool RemoveMenuByIDFromGroup(string company, string groupName, int menuID);

		[ComVisible(true)]
		string[] GetGroupsWithNoDataAccess(string company);

		[ComVisible(true)]
		string[] GetGroupsWithNoUser(string company);
	}

	/// <summary>
	/// Adding members to IGroupsManagement would change a published COM layout. A separate
	/// interface under its own GUID leaves that layout intact.
	/// </summary>
	[ComVisible(true), Guid("C273F30A-C2A1-4921-88B8-04BF0FDE034E")]
	public interface IGroupsManagement2 {
		string[] GetGroupsAliases(string company, string[] groups);
	}

	/// <summary>
	/// RemoveHomePage identifies an entry by company, user and title alone, so two entries sharing
	/// a title for one user cannot be told apart by it.
	/// </summary>
	[ComVisible(true), Guid("C4E6BD9A-7433-49B7-98F2-F2DFE84AF139")]
	public interface IHomePagesManagement {
		#region #BC3090 : new SOAP methods

		/// <summary>
		/// check connection
		/// </summary>
		[ComVisible(true)]
		void CheckConnection(string dvUser);
		#endregion

		/// <summary>
		/// init connection
		/// </summary>
		[ComVisible(true)]
		void InitConnection(string dvUser, string cnxId);

		/// <summary>
		/// GetWebFavorites
		/// Retourne l'ensemble des favorites Web de la company.
		/// </summary>
		[ComVisible(true)]
		IZalviRoHomePage[] GetHomePages(string company);

		/// <summary>
		/// RestoreWebFavorite
		/// Restaure une favorite Web.
		/// </summary>
		[ComVisible(true)]
		void RestoreHomePage(string company, string userID, String title, string url,
			int position, string target, bool display, string thumbnail);

		/// <summary>
		/// GetUserWebFavorite
		/// Retourne l'ensemble des favorites Web d'un utilisateur.
		/// </summary>
		[ComVisible(true)]
		IZalviRoHomePage[] GetUserHomePages(string company, string userID);

		/// <summary>
		/// AddWebFavorite
		/// Ajoute une favorite Web.
		/// </summary>
		[ComVisible(true)]
		void AddHomePage(string company, string userID, String title, string url,
			int? position, string target, bool display, string thumbnail);

		/// <summary>
		/// RemoveWebFavorite
		/// Supprime une favorite Web.
		/// </summary>
		[ComVisible(true)]
		void RemoveHomePage(string company, string user, string title);

		/// <summary>
		/// UpdateWebFavorites
		/// Met à jour les favorites Web.
		/// </summary>
		[ComVisible(true)]
		void UpdateHomePages(string company, string userID, IZalviRoHomePage[] zalviroHomePages);
	}

	[ComVisible(true), Guid("48A45370-D95A-47BC-B216-9F7E3967FBC1")]
	public interface IMenusManagement {
		#region #BC3090 : new SOAP methods

		/// <summary>
		/// check connection
		/// </summary>
		[ComVisible(true)]
		void CheckConnection(string dvUser);
		#endregion

		[ComVisible(true)]
		/// <summary>
		/// init connection
		/// </summary>
		void InitConnection(string dvUser, string cnxId);

		[ComVisible(true)]
		IZalviRoMenu[] GetMenus(string company);

		[ComVisible(true)]
		IZalviRoMenu[] GetGroupsMenus(string company, string[] groups);

		[ComVisible(true)]
		bool MenuExists(string company, int menuID);

		[ComVisible(true)]
		IZalviRoMenu GetMenu(string company, int menuID);

		[ComVisible(true)]
		IZalviRoMenu GetMenuByAlias(string company, string menuAlias, string[] groups);

		[ComVisible(true)]
		int AddNewMenu(string company, string menuAlias, string menuPath, int menuType);

		[ComVisible(true)]
		bool RemoveMenu(string company, int menuID);

		[ComVisible(true)]
		void UpdateMenu(string company, int menuID, string newMenuAlias, string newMenuPath);

		[ComVisible(true)]
		void SetMenuDescription(string company, int menuID, string menuAlias);

		[ComVisible(true)]
		void SetMenuPath(string company, int menuID, string menuPath);

		/// <summary>
		/// Unlike AddNewMenu, RestoreMenu takes the MenuID from the caller.
		/// </summary>
		[ComVisible(true)]
		void RestoreMenu(string company, int menuID, string menuAlias, string menuPath, int menuType);
	}

	#endregion
}
