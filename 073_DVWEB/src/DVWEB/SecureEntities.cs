/*
 * Converts ZalviRo interop security objects (users, groups, DDI entries, menus, data-source logins
 * and rights) into plain web-side classes with settable members. Each interop constructor copies
 * values from the interface object. The user and group classes also build display text from the
 * Secure resources: an inactive suffix on the title, plus CAL, WebBuilder or admin labels in
 * ExtraInfo. SecureUserInfos and SecureGroupInfos gather these types into lists to make one record
 * per user or group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Driver.Interop.Secure;
using System.Web;

namespace DVWEB
{
	public class SecureUser
	{
		private string _UserTitle = String.Empty;
		private string _UserCompany = String.Empty;
		private string _UserID = String.Empty;
		private string _UserLastName = String.Empty;
		private string _ExtraInfo = String.Empty;
		private Boolean _isActive = true;
		private Boolean _isCAL;
		private Boolean _isWebBuilder;

		public SecureUser(IZalviRoUser zalviroUser)
		{
			_UserCompany = zalviroUser.UserCompany;
			// UserTitle starts as a copy of the raw id. UpdateExtraInfo may then add a suffix to
			// UserTitle, so UserID stays the plain id while UserTitle is the display form.
			_UserID = _UserTitle = zalviroUser.UserID;
			_UserLastName = zalviroUser.UserLastName;
			_isActive = zalviroUser.IsActive;
			_isCAL = zalviroUser.IsCal;
			_isWebBuilder = zalviroUser.IsWebBuilderUser;
			// This is the only call shown. UpdateExtraInfo is public and only appends to the
			// fields, so a second call adds the inactive suffix and the labels again.
			UpdateExtraInfo();
		}

		public string UserCompany
		{
			get { return _UserCompany; }
			set { _UserCompany = value; }
		}

		public string UserID
		{
			get { return _UserID; }
			set { _UserID = value; }
		}

		public string UserLastName
		{
			get { return _UserLastName; }
			set { _UserLastName = value; }
		}

		public string UserTitle
		{
			get { return _UserTitle; }
			set { _UserTitle = value; }
		}

		public string ExtraInfo
		{
			get { return _ExtraInfo; }
			set { _ExtraInfo = value; }
		}
		/// <summary>
		/// Indictes if a user is active or not
		/// </summary>
		public Boolean IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}

		/// <summary>
		/// Derives display text from the three flags. Example: an inactive user "jdoe" with both
		/// CAL and WebBuilder gets the title "jdoe (" + UserInactive + ")" and ExtraInfo of UserCAL
		/// + " / " + UserWebBuilder.
		/// </summary>
		public void UpdateExtraInfo()
		{
			if (!_isActive)
			{
				_UserTitle = _UserTitle + " (" + Resources.Secure.UserInactive + ")";
			}
			if (_isCAL)
			{
				_ExtraInfo += Resources.Secure.UserCAL;
			}
			if (_isWebBuilder)
			{
				// The separator goes in only when a CAL label is already present. A
				// WebBuilder-only user therefore gets the bare WebBuilder label.
				if (_isCAL)
				{
					_ExtraInfo += " / ";
				}
				_ExtraInfo += Resources.Secure.UserWebBuilder;
			}
		}
	}

	public class SecureGroup
	{
		private string _GroupTitle = String.Empty;
		private string _GroupCompany = String.Empty;
		private string _GroupID = String.Empty;
		private string _ExtraInfo = String.Empty;
		private Boolean _isActive = true;
		private Boolean _isSuperAdmin;

		public SecureGroup(IZalviRoGroup zalviroGroup)
		{
			_GroupCompany = zalviroGroup.GroupCompany;
			// As with users, GroupID keeps the raw id, and GroupTitle becomes the display form
			// that may carry the inactive suffix.
			_GroupID = _GroupTitle = zalviroGroup.GroupID;
			_isActive = zalviroGroup.IsActive;
			_isSuperAdmin = zalviroGroup.IsSuperAdmin;
			if (!_isActive)
			{
				_GroupTitle = _GroupTitle + " (" + Resources.Secure.GroupInactive + ")";
			}
			// The admin label is the only text a group ever puts in ExtraInfo. It is appended to
			// the empty initial value.
			if (_isSuperAdmin)
			{
				_ExtraInfo += Resources.Secure.GroupAdmin;
			}
		}

		public string GroupCompany
		{
			get { return _GroupCompany; }
			set { _GroupCompany = value; }
		}

		public string GroupID
		{
			get { return _GroupID; }
			set { _GroupID = value; }
		}

		public string GroupTitle
		{
			get { return _GroupTitle; }
			set { _GroupTitle = value; }
		}

		public string ExtraInfo
		{
			get { return _ExtraInfo; }
			set { _ExtraInfo = value; }
		}
		/// <summary>
		/// Indicate if a group is active or not
		/// </summary>
		public Boolean IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}
	}

	public class SecureDDI
	{
		public Int32 DDIID;
		public String DDIAlias = String.Empty;
		public String Provider;
		public Boolean bSecured;
		public SecureDDI()
		{ }

		public SecureDDI(ICnDDDIInfos zalviroDDIInfos)
		{
			DDIAlias = zalviroDDIInfos.DDIAlias;
			DDIID = zalviroDDIInfos.DDIID;
			Provider = zalviroDDIInfos.Provider;
			bSecured = zalviroDDIInfos.IsSecured;
		}
	}

	public class SecureDDIPaths
	{
		public string DDIAlias = String.Empty;
		public List<string> DDIPaths = new List<string>();
		public SecureDDIPaths()
		{ }
		public SecureDDIPaths(String ddiAlias)
		{
			DDIAlias = ddiAlias;
			// An alias-only entry starts with one path that is a single space, so DDIPaths is not
			// empty for this constructor.
			DDIPaths.Add(Convert.ToString(" "));
		}

		/// <summary>
		/// This keeps the alias and starts the list with the interop object's single path. More
		/// paths for the same alias are added through AddDDIPath.
		/// </summary>
		public SecureDDIPaths(ICnDDDIPath zalviroDDIPath)
		{
			DDIAlias = zalviroDDIPath.DDIAlias;
			DDIPaths.Add(zalviroDDIPath.DDIPath);
		}

		/// <summary>
		/// Appends without checking for duplicates, so the same path can appear more than once.
		/// </summary>
		public void AddDDIPath(string _DDIPath)
		{
			DDIPaths.Add(_DDIPath);
		}
	}

	public class SecureMenu
	{
		private Int32 _MenuID;
		private String _MenuAlias;
		private String _MenuPath;

		public SecureMenu()
		{ }

		public SecureMenu(IZalviRoMenu zalviroMenu)
		{
			_MenuID = zalviroMenu.MenuID;
			_MenuAlias = zalviroMenu.MenuAlias;
			_MenuPath = zalviroMenu.MenuPath;
		}

		public Int32 MenuID
		{
			get { return _MenuID; }
			set { _MenuID = value; }
		}

		public String MenuAlias
		{
			get { return _MenuAlias; }
			set { _MenuAlias = value; }
		}

		public String MenuPath
		{
			get { return _MenuPath; }
			set { _MenuPath = value; }
		}
	}

	public class SecureDSLogin
	{
		public string DataSource = String.Empty;
		public string DSLogin = String.Empty;
		public string DSPassword = String.Empty;

		public SecureDSLogin()
		{ }

		public SecureDSLogin(CnDDSLogin zalviroLogin)
		{
			DataSource = zalviroLogin.Datasource;
			DSLogin = zalviroLogin.DSLogin;
			DSPassword = zalviroLogin.DSPassword;
		}
	}

	public class SecureRightInfos
	{
		private string _Name = String.Empty;
		private string _Description;
		private List<string> _ResourceType = new List<string>();

		public SecureRightInfos()
		{ }

		/// <summary>
		/// Gets Description in two steps. First it looks up the global "Secure" resource keyed by
		/// the right name with spaces changed to underscores (for example "Read Data" becomes
		/// "Read_Data"). If that gives nothing, it falls back to the interop description.
		/// </summary>
		public SecureRightInfos(IZalviRoRightInfos zalviroRightInfos)
		{
			_Name = zalviroRightInfos.RightName;
			try
			{
				_Description = (string)HttpContext.GetGlobalResourceObject("Secure", zalviroRightInfos.RightName.Replace(' ', '_'));
			}
			catch (System.Resources.MissingManifestResourceException) { }
			if (_Description == null)
			{
				_Description = zalviroRightInfos.Description;
			}
			// ToList builds a new list from the interop sequence, so later changes to ResourceType
			// do not go through to that sequence.
			_ResourceType = zalviroRightInfos.ResourcesType.ToList();
		}

		#region Properties
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		public List<string> ResourceType
		{
			get { return _ResourceType; }
			set { _ResourceType = value; }
		}
		#endregion properties
	}

	public class SecureRight
	{

		#region Members
		private string _RightName = String.Empty;
		/// <summary>
		/// Stays "Undefined" unless it is built from a ZalviRoRight.
		/// </summary>
		private string _Action = "Undefined";
		/// <summary>
		/// Starts empty, so RightResources is never null for rights made by the default or
		/// name-only constructor.
		/// </summary>
		private List<string> _RightResources = new List<string>();
		#endregion Members

		public SecureRight()
		{ }

		public SecureRight(String rightName)
		{
			_RightName = rightName;
		}

		public SecureRight(ZalviRoRight zalviroRight)
		{
			_RightName = zalviroRight.RightName;
			_Action = zalviroRight.Action;
			// Copies the interop resources into a new List, so edits to RightResources do not
			// change the source enumeration.
			_RightResources = zalviroRight.Resources.ToList<string>();
		}

		#region properties

		/// <summary>
		/// Name of the right (should always exist)
		/// </summary>
		public string RightName
		{
			get { return _RightName; }
			set { _RightName = value; }
		}

		/// <summary>
		/// On of Allow, Deny or Undefined
		/// </summary>
		public string Action
		{
			get { return _Action; }
			set { _Action = value; }
		}

		/// <summary>
		/// List of resources this right applies to (can be empty)
		/// </summary>
		public List<string> RightResources
		{
			get { return _RightResources; }
			set { _RightResources = value; }
		}
		#endregion Properties
	}

	/// <summary>
	/// Used for class serialization. Not to be manipulated by service.
	/// </summary>
	public class SecureUserInfos
	{
		public string UserCompany;
		public string UserName;
		public string UserLastName;
		public string UserPassword;
		public bool UserActive;
		public bool UserCAL;
		public bool UserWebBuilder;
		public List<string> UserGroups;
		public List<SecureDSLogin> UserLogins;
		public List<SecureProperty> UserProperties;
		public List<SecureRight> UserRights;
	}
	/// <summary>
	/// Used for class serialization. Not to be manipulated by service.
	/// </summary>
	public class SecureGroupInfos
	{
		public string GroupCompany;
		public string GroupName;
		public bool GroupActive;
		public bool GroupAdmin;
		public string GroupDescription;
		public List<string> GroupUsers;
		public List<SecureDDIPaths> GroupDDIs;
		public List<string> GroupMenus;
		public List<SecureProperty> GroupProperties;
		public List<SecureRight> GroupRights;
	}
}
