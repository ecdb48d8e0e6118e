using SECHLPSXLib;
using System;

using d7vnrtEXLib;
using System.Runtime.InteropServices;

using ZalviRo.Core;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Strings.Extensions;
using ZalviRo.Secure;
using ZalviRo.Secure.ProdData;
using ZalviRo.Secure.UserManagement;
using ZalviRo.MS.OData;
using ZalviRo.OData.Server.Configuration;
using System.Configuration;

namespace ZalviRo.SechlpSX.OData
{
	/// <summary>
	/// COM Interface class for interactive with D7 ZalviRo SxA.
	/// </summary>
	[ComVisible(true)]
	[Guid("F9B927C4-7252-4DB8-97B4-D3DF52DEC69B")]
    [ComDefaultInterface(typeof (ID7ODataSchemaTools))]
	public class D7ODataSchemaTools : ID7ODataSchemaTools
		{
		/// <summary>
		/// Configuration information about the data server
		/// </summary>
		private static CnDODataServerConfig         _cnDODataServerConfig;
		/// <summary>
		/// Sets up the ORM and the mappings once per process, before any COM call uses the static
		/// config or Mapper.
		/// </summary>
		static D7ODataSchemaTools()
		{ 
			// Errors are only written to the debugger output, never rethrown, because a throwing
			// static constructor would make the type unusable; in that case the static config
			// stays null and later calls fail when they read it.
			try
			{
				Win32.Kernel.OutputDebugString("static D7ODataSchemaTools(): ConfigureOrm()\n");
				_cnDODataServerConfig=StaticConfiguration.ConfigureOrm();
				StaticConfiguration.ConfigureMapper();

				Win32.Kernel.OutputDebugString("static D7ODataSchemaTools(): OK\n");
			}
			catch(Exception ex)	
			{
				// Gathers up to five levels of inner exception messages so the cause of a failed
				// ORM setup is visible.
				string msg=ExceptionBase.GetMessage(true,ex,5,true);
				if (null!=ex.StackTrace) msg+=Environment.NewLine+ex.StackTrace;
				msg+=new string('-',80)+"\n";
				Win32.Kernel.OutputDebugString("static D7ODataSchemaTools(): "+msg);
			}
		}

        /// <summary>
        /// Returns the result of the schema update, or an empty string when the item is not a
        /// regular shared folder.
        /// </summary>
        public string UpdateODataDatabase(string UID,			    // ID of user that should be used in DB
                                          Object userGroupsStringArray, // All the groups
                                          string PWD,			        // Password for this user
                                          int AuthMode,                 // NT or Direct
                                          string MenuAlias,         // The menu path, can be NULL
										  int MenuItemID,			// If > 0 , we have project menu alias and id
										  string RelativePath )     // OR an absolute path, i.e. Machine relative path
		{
            try
            {
				// A null password becomes empty so ToSecureString and Wipe have a string to work
				// on.
				if (string.IsNullOrEmpty(PWD))
				{
					PWD = string.Empty;
				}
                System.Security.SecureString pwd = PWD.ToSecureString();
                UserAndAuthenticationMode.AuthMode authMode = (UserAndAuthenticationMode.AuthMode)AuthMode;
                string[] userGroupsArray;
                // COM hands the groups over as an object; the cast needs a string array and throws
                // on any other array type.
                userGroupsArray = (string[])userGroupsStringArray;

                var uag = new UserAndGroups(UID, userGroupsArray, authMode);
                using (var pi = new ProjectInfo(uag,pwd,MenuAlias,MenuItemID,RelativePath))
				{
                    // Must be set before UpdateCnDODataDB so the schema is built with the server's
                    // association setting.
                    pi.EnableAssociations = _cnDODataServerConfig.GeneralSettings.EnableAssociations;
					return pi.UpdateCnDODataDB();
				}
            }
            catch (ProjectInfoException ex2)
            {   // If someone accidentically deletes the DB schema, and then the UpdateODataModel fails, this throws an generic system error with really bad error message
                // so we catch up the project info exceptions, and treat the problematic project items as non OData enabled ones.
                 if (ex2.Type==ProjectInfoExceptionEnum.OnlyRegularSharedFoldersAreSupported  ||
                     ex2.Type==ProjectInfoExceptionEnum.NotASharedFolder )
                     {
                         return string.Empty;
                     }
                throw;
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the plain-text password
                // is wiped after use.
                PWD.Wipe();
            }
		}

        public bool  IsRENRINOProjectODataEnabled(string UID,			    // ID of user that should be used in DB
                                       object userGroupsStringArray, // All the groups
                                       int AuthMode,                 // NT or Direct
                                       string MenuAlias,        // can be null
                                       int MenuItemID,			// can be 0, together with menu alias, or empty relative path
                                       string RelativePath)     // can be an empty string
        {
            // No impersonation with Cn&D DB, so we can pass a null password
            UserAndAuthenticationMode.AuthMode authMode = (UserAndAuthenticationMode.AuthMode)AuthMode;
            string[] userGroupsArray;
            userGroupsArray = (string[])userGroupsStringArray;
            var uag = new UserAndGroups(UID, userGroupsArray, authMode);
            // The final false is passed through to ProjectInfo as given; no password is needed
            // because no impersonation takes place here.
            return ProjectInfo.IsRENRINOProjectODataEnabled(uag, MenuAlias, MenuItemID, RelativePath, false);
        }

        public bool  IsRENRINOQueryODataEnabled(string UID,			    // ID of user that should be used in DB
                                     object userGroupsStringArray, // All the groups
                                     int AuthMode,                 // NT or Direct
                                     string MenuAlias,             // can be null
                                     int MenuItemID,			   // can be 0, together with menu alias, or empty relative path
                                     string RelativePath,          // can be an empty string
                                     string QueryName)
        {
            // No impersonation with Cn&D DB, so we can pass a null password
            UserAndAuthenticationMode.AuthMode authMode = (UserAndAuthenticationMode.AuthMode)AuthMode;
            string[] userGroupsArray;
            userGroupsArray = (string[])userGroupsStringArray;
            var uag = new UserAndGroups(UID, userGroupsArray, authMode);
            return ProjectInfo.IsRENRINOQueryODataEnabled(uag, MenuAlias, MenuItemID, RelativePath,QueryName, false);
        }

        public string GetRENRINOProjectODataDocument(      string UID,			    // ID of user that should be used in DB
                                                object userGroupsStringArray, // All the groups
                                                int AuthMode,                 // NT or Direct
                                                string MenuAlias,         // can be null
  			                                    int MenuItemID,			// can be 0, together with menu alias, or empty relative path
				                                string RelativePath, // can be an empty string
                                                bool metadata,
                                                string scheme,
                                                string Host,
                                                int Port)
        {
            UserAndAuthenticationMode.AuthMode authMode = (UserAndAuthenticationMode.AuthMode)AuthMode;
            string[] userGroupsArray;
            userGroupsArray = (string[])userGroupsStringArray;
            var uag = new UserAndGroups(UID, userGroupsArray, authMode);
            // Opened without a password and with the extra false flag, the same way as the other
            // read-only queries.
            using (var fas = new ProjectInfo(uag, null/*pwd*/,MenuAlias,MenuItemID,RelativePath,false))
            {
                // The query item type is passed even though this builds the project-level
                // document, the same as in GetRENRINOProjectODataInfo.
                string res=fas.BuildODataURI(metadata, scheme, Host, Port,"CnDOData",tagZalviRoProjectItemType.ZalviRoPrjItemQuery).ToString();
                return res;
            }
        }

        /// <summary>
        /// Fetches OData precise information for RENRINO project item 
        /// </summary>
        public D7ProjectItemODataInfoXO GetRENRINOProjectItemODataInfo(      string UID,			    // ID of user that should be used in DB
                                                        object userGroupsStringArray, // All the groups
                                                        string PWD,			        // Password for this user
                                                        int AuthMode,                 // NT or Direct
                                                        string MenuAlias,         // can be null
  			                                            int MenuItemID,			// can be 0, together with menu alias, or empty relative path
				                                        string RelativePath, // can be an empty string
                                                        int ItemType,
                                                        string ItemName,
                                                        string scheme, 
                                                        string Host,
                                                        int Port)
        {
            try
            {
                UserAndAuthenticationMode.AuthMode authMode = (UserAndAuthenticationMode.AuthMode)AuthMode;
                string[] userGroupsArray;
                userGroupsArray = (string[])userGroupsStringArray;
                var uag = new UserAndGroups(UID, userGroupsArray, authMode);
				if (string.IsNullOrEmpty(PWD))
				{
					PWD = string.Empty;
				}
				System.Security.SecureString pwd = PWD.ToSecureString();

                // The inner try maps the shared-folder errors to a disabled result, while the
                // outer catch logs every other error and rethrows it.
                try
                {
                    using (var fas = new ProjectInfo(uag, pwd, MenuAlias, MenuItemID, RelativePath))
                    {
                        // Only item type 1 is looked up; any other type, or a query that is not
                        // enabled, gets the default disabled info.
                        if (1 != ItemType || !fas.IsRENRINOQueryODataEnabled(ItemName))
                        {
                            return new D7ProjectItemODataInfo();
                        }
                        // The enabled check above comes first, so the query is looked up by name
                        // only after it has passed that test.
                        IZalviRoPrjItemQueryBase pItem = fas.Project.Queries[ItemName];
                        // The cache settings are copied from the query so the caller gets its URL
                        // and caching in one call.
                        string res = fas.BuildODataURI(ItemName,false, scheme, Host, Port, "CnDOData",tagZalviRoProjectItemType.ZalviRoPrjItemQuery).ToString();
                        var info = new D7ProjectItemODataInfo()
                            {
                                Enabled = true,
                                CacheMode = pItem.ODataCacheMode,
                                CacheDelay = pItem.ODataCacheDelay,
                                CacheDelayUnit = pItem.ODataCacheDelayUnit,
                                GlobalCache = pItem.ODataGlobalCache,
                                ODataUrl = res
                            };

                        return info;
                    }
                }
                catch (ProjectInfoException ex2)
                {   // If someone accidentically deletes the DB schema, and then the UpdateODataModel fails, this throws an generic system error with really bad error message
                    // so we catch up the project info exceptions, and treat the problematic project items as non OData enabled ones.
                    if (ex2.Type == ProjectInfoExceptionEnum.OnlyRegularSharedFoldersAreSupported ||
                        ex2.Type == ProjectInfoExceptionEnum.NotASharedFolder)
                    {
                        return new D7ProjectItemODataInfo();
                    }
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Logged to the debugger before rethrowing, because COM callers only see an
                // HRESULT and a short message.
                string msg = ExceptionBase.GetMessage(true, ex, 5, true);
                Win32.Kernel.OutputDebugString(msg + Environment.NewLine);
                Win32.Kernel.OutputDebugString(ex.StackTrace + Environment.NewLine);
                throw;
            }
        }


        public D7ProjectItemODataInfoXO GetRENRINOProjectODataInfo(      string UID,			    // ID of user that should be used in DB
                                                        object userGroupsStringArray, // All the groups
                                                        int AuthMode,                 // NT or Direct
                                                        string MenuAlias,         // can be null
  			                                            int MenuItemID,			// can be 0, together with menu alias, or empty relative path
				                                        string RelativePath, // can be an empty string
                                                        string scheme, 
                                                        string Host,
                                                        int Port)
        { // No impersonation with Cn&D DB, so we can pass a null password
            UserAndAuthenticationMode.AuthMode authMode = (UserAndAuthenticationMode.AuthMode)AuthMode;
            string[] userGroupsArray;
            userGroupsArray = (string[])userGroupsStringArray;
            var uag = new UserAndGroups(UID, userGroupsArray, authMode);
            try
            {
                using (var fas = new ProjectInfo(uag, null/*pwd*/, MenuAlias, MenuItemID, RelativePath, false))
                {
                    // A project that is not published returns the default info with Enabled false
                    // and a null URL.
                    if (!fas.IsRENRINOProjectODataEnabled())
                    {
                        return new D7ProjectItemODataInfo();
                    }
                    string res = fas.BuildODataURI(false, scheme, Host, Port,"CnDOData",tagZalviRoProjectItemType.ZalviRoPrjItemQuery).ToString();
                    var info = new D7ProjectItemODataInfo()
                    {
                        Enabled = true,
                        ODataUrl = res
                    };
                    return info;  
                }
            }
            catch (ProjectInfoException ex2)
            {   // If someone accidentically deletes the DB schema, and then the UpdateODataModel fails, this throws an generic system error with really bad error message
                // so we catch up the project info exceptions, and treat the problematic project items as non OData enabled ones.
                if (ex2.Type == ProjectInfoExceptionEnum.OnlyRegularSharedFoldersAreSupported ||
                    ex2.Type == ProjectInfoExceptionEnum.NotASharedFolder)
                {
                    return new D7ProjectItemODataInfo();
                }
                throw;
            }
        }
	}
}
