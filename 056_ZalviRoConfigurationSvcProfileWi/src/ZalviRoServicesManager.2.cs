/*
 * Reconfigures a set of Windows services, DCOM applications, IIS application pools, SQL Server
 * databases and a task manager component to run under a chosen account, reporting progress through
 * an action context. FindComponents must run first: it loads the component lists from the
 * application configuration file and reads each service's current logon account through WMI. These
 * lists and the per-service profile map are the state that later steps read. ConfigureServices
 * then runs the steps in a fixed order, checking the cancel token between them, and ends by
 * stopping and restarting the services. Most steps count successes, not-found items and errors in
 * their own ActionResult, log a summary, and merge that result into context.Result.
 */
namespace ZalviRo.Configuration.SvcProfileWizard
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Configuration;
  using System.IO;
  using System.Linq;
  using System.Management;
  using System.ServiceProcess;
  using System.Diagnostics;
  using System.Security.AccessControl;

  using ZalviRo.Configuration.Common;
  using ZalviRo.Configuration.Repositories;
  using ZalviRo.Windows.Security;

  using Microsoft.Win32;
  using Microsoft.Web.Administration;

  using RegistryAccessRule = System.Security.AccessControl.RegistryAccessRule;
  using SecurityIdentifier = ZalviRo.Windows.Security.SecurityIdentifier;

  /// <summary>
  /// Holds state between FindComponents and ConfigureServices, so both must be called on the same
  /// instance, in that order.
  /// </summary>
  internal class ZalviRoServicesManager
  {
    /// <summary>
    /// Component lists from the "components" configuration section; they stay null if loading
    /// fails. The Installed flag on service entries is cleared in place whenever WMI or the service
    /// controller reports a service missing, and later steps skip those entries.
    /// </summary>
    private List<ServiceElement> _services = null;
    private List<DComElement> _dcom = null;
    private List<AppPoolElement> _appPools = null;
    private List<DatabaseElement> _databases = null;
    /// <summary>
    /// Current logon profile per service name, built by GetLogonUsers and updated by SetLogonUsers
    /// after each successful change; RestartOnly services and services not found have no entry.
    /// </summary>
    private Dictionary<string, ServiceProfile> _profilesByService = null;

    /// <summary>
    /// Returns the profile of the first entry in the map. It is null before FindComponents has run,
    /// and also null when no service could be read.
    /// </summary>
    public ServiceProfile CurrentProfile
    {
      get {
        if (_profilesByService != null)
          return _profilesByService.Values.FirstOrDefault();
        return null;
      }
    }

    /// <summary>
    /// Requires _services to be loaded. Returns false both for names absent from the configuration
    /// and for services whose Installed flag has been cleared, e.g. by a NotFound during
    /// GetLogonUsers.
    /// </summary>
    bool IsServiceInstalled(string name)
    {
      var service = _services.FirstOrDefault(s => s.Name == name);
      if (service == null)
        return false;
      return service.Installed;
    }

    /// <summary>
    /// Poll interval in milliseconds, used while waiting for a service status change and for the
    /// aspnet_regiis process.
    /// </summary>
    int _waitingStep = 500;

    public ZalviRoServicesManager()
    {
    }

    /// <summary>
    /// Must run before ConfigureServices, since it fills the lists and the profile map that the
    /// configuration steps read. A cancellation after loading stops before any WMI query.
    /// </summary>
    public void FindComponents(IActionContext context)
    {
      LoadConfiguration(context);
      if (context.CancelToken.IsCancellationRequested) {
        ActionCanceled(context, context.Result);
        return;
      }

      // Runs even when loading failed; with _services null it just leaves an empty map.
      GetLogonUsers(context);
    }

    /// <summary>
    /// Failures never throw out of this method: they are recorded as errors in context.Result, and
    /// the lists keep their previous values, which are initially null. A successful load counts as
    /// one success.
    /// </summary>
    void LoadConfiguration(IActionContext context)
    {
      try {
        // ConfigurationUserLevel.None opens the executable's own .config file, not a per-user
        // file.
        System.Configuration.Configuration appConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        ComponentsSection components = appConfiguration.GetSection("components") as ComponentsSection;
        if (components != null) {
          _services = components.Services.Cast<ServiceElement>().ToList();
          _dcom = components.DCom.Cast<DComElement>().ToList();
          _appPools = components.ApplicationPools.Cast<AppPoolElement>().ToList();
          _databases = components.Databases.Cast<DatabaseElement>().ToList();

          context.Result.IncrementSuccess();
        } else {
          context.Result.AddError("No configuration data found.");
        }
      } catch (ConfigurationErrorsException ex) {
        context.Result.AddError("Cannot Load configuration: " + ex.Message);
      } catch (Exception ex) {
        context.Result.AddError("Unexpected error while loading configuration: " + ex.Message);
      }
    }

    /// <summary>
    /// The map is recreated on each call even when _services is null, so CurrentProfile returns
    /// null rather than a stale profile after a failed load.
    /// </summary>
    void GetLogonUsers(IActionContext context)
    {
      _profilesByService = new Dictionary<string, ServiceProfile>();
      if (_services == null)
        return;

      foreach (var service in _services) {
        if (context.CancelToken.IsCancellationRequested) {
          ActionCanceled(context, context.Result);
          return;
        }

        if (service.RestartOnly)
          continue;

        // Builds a WMI object path keyed by service name; for a service named "Foo" the path is
        // Win32_Service="Foo".
        String path = string.Format("Win32_Service=\"{0}\"", service.Name);

        using (ManagementObject managementObject = new ManagementObject(path))
          try {
            // Reading the property makes WMI fetch the object, so a missing service surfaces here
            // as a ManagementException rather than at construction.
            ServiceProfile profile = ServiceProfile.FromStartName((string) managementObject["StartName"]);
            _profilesByService.Add(service.Name, profile);
            context.Result.IncrementSuccess();
          } catch (ManagementException ex) {
            // A service that WMI cannot find is marked not installed, so later steps skip it and
            // report it as not found.
            if (ex.ErrorCode == ManagementStatus.NotFound) {
              service.Installed = false;
              context.Result.IncrementNotFound();
            } else
              context.Result.AddError(ex.Message);
          }
      }
    }

    /// <summary>
    /// Requires FindComponents to have run. The steps for account rights, SQL logins, aspnet
    /// registration and DCOM launch permissions run only for ServiceAccountType.Other; the logon
    /// change, app pool identity and task manager default apply to every account type. Stop and
    /// start come last because a changed logon account only applies when a service starts again. A
    /// cancel returns at once; the interrupted step has already logged it through ActionCanceled.
    /// </summary>
    public void ConfigureServices(ServiceProfile profile, IActionContext context)
    {
      if (ServiceAccountType.Other == profile.AccountType) {
        ConfigureUserRights(profile, context);
        if (context.CancelToken.IsCancellationRequested) return;

        ConfigureSQLServer(profile, context);
        if (context.CancelToken.IsCancellationRequested) return;
      }

      SetLogonUsers(profile, context);
      if (context.CancelToken.IsCancellationRequested) return;

      if (ServiceAccountType.Other == profile.AccountType) {
        RegisterAspnet(profile, context);
        if (context.CancelToken.IsCancellationRequested) return;
      }

      SetAppPoolIdentity(profile, context);
      if (context.CancelToken.IsCancellationRequested) return;

      if (ServiceAccountType.Other == profile.AccountType) {
        SetLaunchPermissions(profile, context);
        if (context.CancelToken.IsCancellationRequested) return;
      }

      SetTasksDefaultProfile(profile, context);
      if (context.CancelToken.IsCancellationRequested) return;

      StopServices(context);
      if (context.CancelToken.IsCancellationRequested) return;

      StartServices(context);

      // The count covers errors from every step merged into context.Result so far.
      if (context.Result.ErrorCount > 0) {
        context.Log(ActionLogLevel.CriticalError, "The operation completed with {0} errors.", context.Result.ErrorCount);
      } else {
        context.Log(ActionLogLevel.Highlight, "The operation completed successfully.");
      }
    }

    /// <summary>
    /// Counts the cancellation as one error in the supplied result, so both the canceled step's
    /// summary and the overall error total reflect it.
    /// </summary>
    void ActionCanceled(IActionContext context, ActionResult result)
    {
      string message = @"Operation canceled by the user.";
      context.Log(ActionLogLevel.CriticalError, message);
      context.Log(ActionLogLevel.CriticalError, "\n\n");
      result.AddError(message);
    }

    /// <summary>
    /// Reorders the DACL of an in-memory security object as explicit deny, object deny, allow and
    /// object allow entries, then inherited entries; the caller still has to write the object back.
    /// Example: explicit entries [allow A, deny B] become [deny B, allow A].
    /// </summary>
    static void CanonicalizeAccesRules(NativeObjectSecurity objectSecurity)
    {
      // check if ACE-ordering is canonical
      if (objectSecurity == null)
        throw new ArgumentNullException("objectSecurity");
      
      if (objectSecurity.AreAccessRulesCanonical)
        return;

      // Only the access (DACL) section is round-tripped through SDDL, so owner, group and audit
      // data are untouched.
      RawSecurityDescriptor newDescriptor = new RawSecurityDescriptor(objectSecurity.GetSecurityDescriptorSddlForm(AccessControlSections.Access));

      List<CommonAce> dacesAccessDenied = new List<CommonAce>();
      List<CommonAce> dacesObjectAccessDenied = new List<CommonAce>();
      List<CommonAce> daceInherited = new List<CommonAce>();
      List<CommonAce> dacesAccessAllowed = new List<CommonAce>();
      List<CommonAce> dacesObjectAccessAllowed = new List<CommonAce>();
      foreach (CommonAce ace in newDescriptor.DiscretionaryAcl) {
        // Entries with AceFlags bit 16 set go to the inherited list whatever their type.
        if (((int) ace.AceFlags & 16) == 16)
          daceInherited.Add(ace);
        else {
          switch (ace.AceType) {
            case AceType.AccessAllowed:
              dacesAccessAllowed.Add(ace);
              continue;
            case AceType.AccessDenied:
              dacesAccessDenied.Add(ace);
              continue;
            case AceType.AccessAllowedObject:
              dacesObjectAccessAllowed.Add(ace);
              continue;
            case AceType.AccessDeniedObject:
              dacesObjectAccessDenied.Add(ace);
              continue;
            // Explicit entries of any other type are placed in no list, which makes the count
            // check below fail.
            default:
              continue;
          }
        }
      }
      int aceIndex = 0;
      RawAcl newDacl = new RawAcl(newDescriptor.DiscretionaryAcl.Revision, newDescriptor.DiscretionaryAcl.Count);
      // Each entry is inserted at the next index, so the groups are appended in this order and
      // each group keeps its original relative order.
      dacesAccessDenied.ForEach(x => newDacl.InsertAce(aceIndex++, x));
      dacesObjectAccessDenied.ForEach(x => newDacl.InsertAce(aceIndex++, x));
      dacesAccessAllowed.ForEach(x => newDacl.InsertAce(aceIndex++, x));
      dacesObjectAccessAllowed.ForEach(x => newDacl.InsertAce(aceIndex++, x));
      daceInherited.ForEach(x => newDacl.InsertAce(aceIndex++, x));

      // The new DACL is applied only if every entry was placed; otherwise the object is left
      // unchanged.
      if (aceIndex != newDescriptor.DiscretionaryAcl.Count)
        return;
      
      newDescriptor.DiscretionaryAcl = newDacl;
      objectSecurity.SetSecurityDescriptorSddlForm(newDescriptor.GetSddlForm(AccessControlSections.Access), AccessControlSections.Access);
    }

    /// <summary>
    /// Turns on protection from inheritance while copying the inherited entries as explicit ones,
    /// then puts the DACL in canonical order. It then replaces any existing rules for the identity
    /// with a single full-control allow rule that subkeys inherit. If the subkey does not exist,
    /// OpenSubKey returns null and the next call throws; ConfigureUserRights catches that and
    /// records an error.
    /// </summary>
    void GrantFullControlToRegistryKey(RegistryHive hive, string path, string identity)
    {
      using (RegistryKey lm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)) {
        using (RegistryKey key = lm.OpenSubKey(@"SOFTWARE\GalbeZo\XMLCS", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl)) {
          RegistrySecurity sec = key.GetAccessControl();
          sec.SetAccessRuleProtection(true, true);
          CanonicalizeAccesRules(sec);

          RegistryAccessRule rule = new RegistryAccessRule(
            identity,
            RegistryRights.FullControl,
            InheritanceFlags.ContainerInherit,
            PropagationFlags.None,
            AccessControlType.Allow
          );

          // ResetAccessRule removes all access rules for this identity before adding this one, so
          // repeated runs do not pile up duplicate entries.
          sec.ResetAccessRule(rule);
          key.SetAccessControl(sec);
        }
      }
    }

    /// <summary>
    /// Creates the folder when it is missing, then applies the same protect, canonicalize and reset
    /// sequence as the registry variant. The rule is inherited by both subfolders and files. A null
    /// or empty path makes the directory calls throw, and the caller logs that as an error.
    /// </summary>
    void GrantFullControlToDirectory(string path, string identity)
    {
      if (!Directory.Exists(path))
        Directory.CreateDirectory(path);
      DirectoryInfo info = new DirectoryInfo(path);
      DirectorySecurity sec = info.GetAccessControl();
      sec.SetAccessRuleProtection(true, true);
      CanonicalizeAccesRules(sec);

      FileSystemAccessRule rule = new FileSystemAccessRule(
        identity,
        FileSystemRights.FullControl,
        InheritanceFlags.ContainerInherit| InheritanceFlags.ObjectInherit,
        PropagationFlags.None,
        AccessControlType.Allow
      );

      sec.ResetAccessRule(rule);
      info.SetAccessControl(sec);
    }

    /// <summary>
    /// Each sub-step runs only if not canceled, and all but the logon-rights one also need their
    /// service to be installed. The heading is printed once, before the first sub-step that runs.
    /// If none runs, no summary is printed either, though the empty result is still merged.
    /// </summary>
    void ConfigureUserRights(ServiceProfile profile, IActionContext context)
    {
      bool logged = false;
      ActionResult result = new ActionResult();

      // Rights are added only when the account lacks the service or the batch logon right; both
      // are then granted together.
      if (!context.CancelToken.IsCancellationRequested)
        if (!profile.CanLogonAsService() || !profile.CanLogonAsBatch()) {
          if (!logged) {
            context.Log(ActionLogLevel.Highlight, "Modifying rights of user {0}:\n", profile.User);
            logged = true;
          }

          try {
            context.Log(ActionLogLevel.Information, "    - Granting Logon rights...");
            // Short pause for the progress display; it returns early when cancellation is
            // signaled.
            context.CancelToken.WaitHandle.WaitOne(750);
            using (SecurityIdentifier sid = profile.GetSid()) {
              sid.AddAccountRights("SeServiceLogonRight", "SeBatchLogonRight");
            }

            context.Log(ActionLogLevel.Highlight, "OK\n");
            result.IncrementSuccess();
          } catch (Exception ex) {
            context.Log(ActionLogLevel.Information, "\n");
            context.Log(ActionLogLevel.Error, ex.Message);
            context.Log(ActionLogLevel.Error, "\n");
            result.AddError(ex.Message);
          }
        }

      if (!context.CancelToken.IsCancellationRequested && IsServiceInstalled("XMLConfSrv")) {
        if (!logged) {
          context.Log(ActionLogLevel.Highlight, "Modifying rights of user {0}:\n", profile.User);
          logged = true;
        }

        try {
          context.Log(ActionLogLevel.Information, "    - Modifying registry permissions...");
          context.CancelToken.WaitHandle.WaitOne(750);
          // profile.ToString() is the account name the rule is built for, the same string later
          // used as the SQL login, the service StartName and the app pool user.
          GrantFullControlToRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\GalbeZo\XMLCS", profile.ToString());
          context.Log(ActionLogLevel.Highlight, "OK\n");
          result.IncrementSuccess();
        } catch (Exception ex) {
          context.Log(ActionLogLevel.Information, "\n");
          context.Log(ActionLogLevel.Error, ex.Message);
          context.Log(ActionLogLevel.Error, "\n");
          result.AddError(ex.Message);
        }
      }

      ISettingProperty setting = new ZalviRo.Configuration.Common.Settings();

      if (!context.CancelToken.IsCancellationRequested && IsServiceInstalled("NRFilterEngine")) {
        if (!logged) {
          context.Log(ActionLogLevel.Highlight, "Modifying rights of user {0}:\n", profile.User);
          logged = true;
        }

        try {
          context.Log(ActionLogLevel.Information, "    - Modifying Error Agent Storage Folder security...");
          context.CancelToken.WaitHandle.WaitOne(750);
          // The folder comes from a setting value; if that is missing or empty the directory calls
          // throw and the error is recorded below.
          string value = setting.GetProperty("zalviro.quavevio.agents.error.storage.filefolder");
          GrantFullControlToDirectory(value, profile.ToString());
          context.Log(ActionLogLevel.Highlight, "OK\n");
          result.IncrementSuccess();
        } catch (Exception ex) {
          context.Log(ActionLogLevel.Information, "\n");
          context.Log(ActionLogLevel.Error, ex.Message);
          context.Log(ActionLogLevel.Error, "\n");
          result.AddError(ex.Message);
        }
      }

      if (!context.CancelToken.IsCancellationRequested && IsServiceInstalled("NRLogVault")) {
        if (!logged) {
          context.Log(ActionLogLevel.Highlight, "Modifying rights of user {0}:\n", profile.User);
          logged = true;
        }

        try {
          context.Log(ActionLogLevel.Information, "    - Modifying Log Storage Folder security...");
          context.CancelToken.WaitHandle.WaitOne(750);
          string message = "The method or operation is not implemented.";
          context.Log(ActionLogLevel.Information, "\n");
          context.Log(ActionLogLevel.Error, message);
          context.Log(ActionLogLevel.Error, "\n");
          result.AddError(message);
        } catch (Exception ex) {
          context.Log(ActionLogLevel.Information, "\n");
          context.Log(ActionLogLevel.Error, ex.Message);
          context.Log(ActionLogLevel.Error, "\n");
          result.AddError(ex.Message);
        }
      }

      if (!context.CancelToken.IsCancellationRequested && IsServiceInstalled("NRLogVault")) {
        if (!logged) {
          context.Log(ActionLogLevel.Highlight, "Modifying rights of user {0}:\n", profile.User);
          logged = true;
        }

        try {
          context.Log(ActionLogLevel.Information, "    - Modifying Log Archive Folder security...");
          context.CancelToken.WaitHandle.WaitOne(750);
          string message = "The method or operation is not implemented.";
          context.Log(ActionLogLevel.Information, "\n");
          context.Log(ActionLogLevel.Error, message);
          context.Log(ActionLogLevel.Error, "\n");
          result.AddError(message);
        } catch (Exception ex) {
          context.Log(ActionLogLevel.Information, "\n");
          context.Log(ActionLogLevel.Error, ex.Message);
          context.Log(ActionLogLevel.Error, "\n");
          result.AddError(ex.Message);
        }
      }

      // Nothing is summarized when no sub-step ran, since logged is still false.
      if (logged) {
        if (context.CancelToken.IsCancellationRequested) {
          ActionCanceled(context, result);
        } else {
          context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
            result.SuccessCount, result.NotFoundCount, result.ErrorCount);
        }
      }

      context.Result.Aggregate(result);
    }

    /// <summary>
    /// Works in two phases against the default repository's server. First it creates a Windows
    /// login for the account at server level if none exists. Then, in each configured database, it
    /// creates a user mapped to that login and adds it to db_owner. A failure creating the login is
    /// logged, and the per-database phase still runs.
    /// </summary>
    void ConfigureSQLServer(ServiceProfile profile, IActionContext context)
    {
      // The name is passed as a parameter and enters the dynamic statement only through QUOTENAME,
      // which brackets it and doubles any closing bracket.
      const string sqlScript = 
      @"
IF NOT EXISTS(SELECT loginname FROM master.dbo.syslogins where loginname = @LoginName)
BEGIN
	DECLARE @sql nvarchar(max)
	SET @sql = N'CREATE LOGIN ' + QUOTENAME(@LoginName) + N' FROM WINDOWS WITH DEFAULT_DATABASE=[master]'
	EXEC(@sql)
END";

      context.Log(ActionLogLevel.Highlight, "Configuring SQL Server Databases:\n");
      ActionResult result = new ActionResult();

      IRepositories repositories = new ZalviRo.Configuration.Repositories.Repositories();
      IRepositoryParameters parameters = repositories.GetConnectParameters(RepositorySelector.Default);
      IBuildConnectionString builder = new BuildSqlClientConnectionString();

      try {
        // Clearing Database makes the connection use the login's default database; the script
        // names master.dbo.syslogins in full, so it does not depend on which database is current.
        parameters.Database = null;
        string connectionString = builder.BuildConnectionString(parameters);

        using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(connectionString)) {
          System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sqlScript);
          cmd.Connection = conn;

          var login = cmd.Parameters.Add("@LoginName", System.Data.SqlDbType.NVarChar);
          login.Value = profile.ToString();

          conn.Open();
          cmd.ExecuteNonQuery();
        }
      } catch (Exception ex) {
        context.Log(ActionLogLevel.Error, ex.Message);
        context.Log(ActionLogLevel.Error, "\n");
        result.AddError(ex.Message);
      }

      // Both per-database scripts create the user only if sysusers has no entry with that name.
      // They differ only in how they add it to db_owner: sp_addrolemember here, ALTER ROLE ... ADD
      // MEMBER in the other.
      const string sqlScript2005 =
      @"
BEGIN
  DECLARE @sql nvarchar(max)
  IF NOT EXISTS(SELECT name FROM sysusers where name = @LoginName) 
  BEGIN
    SET @sql = N'CREATE USER ' + QUOTENAME(@LoginName) + N' FOR LOGIN ' + QUOTENAME(@LoginName)
    EXEC(@sql)
  END
  EXEC sp_addrolemember 'db_owner', @LoginName
END";

      const string sqlScript2012 =
      @"
BEGIN
  DECLARE @sql nvarchar(max)
  IF NOT EXISTS(SELECT name FROM sysusers where name = @LoginName) 
  BEGIN
    SET @sql = N'CREATE USER ' + QUOTENAME(@LoginName) + N' FOR LOGIN ' + QUOTENAME(@LoginName)
    EXEC(@sql)
  END
  SET @sql = N'ALTER ROLE [db_owner] ADD MEMBER ' + QUOTENAME(@LoginName)
  EXEC(@sql)
END";

      foreach (DatabaseElement database in _databases) {
        if (context.CancelToken.IsCancellationRequested)
          break;
        try {
          context.Log(ActionLogLevel.Information, "    - {0}...", database.Display);
          context.CancelToken.WaitHandle.WaitOne(750);

          // The same parameters object is reused, so each iteration only swaps in the database
          // name before rebuilding the connection string.
          parameters.Database = database.Name;
          string connectionString = builder.BuildConnectionString(parameters);

          using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(connectionString)) {
            conn.Open();

            // Takes the major version from the text before the first dot of ServerVersion:
            // "11.00.2100" gives 11 and selects the ALTER ROLE script, while "10.50.1600" gives 10
            // and selects sp_addrolemember. A string without a dot makes Substring throw, which is
            // logged as an error for that database.
            int version = int.Parse(conn.ServerVersion.Substring(0, conn.ServerVersion.IndexOf('.')));
            System.Data.SqlClient.SqlCommand cmd;
            if (version >= 11)
              cmd = new System.Data.SqlClient.SqlCommand(sqlScript2012);
            else
              cmd = new System.Data.SqlClient.SqlCommand(sqlScript2005);

            cmd.Connection = conn;

            var login = cmd.Parameters.Add("@LoginName", System.Data.SqlDbType.NVarChar);
            login.Value = profile.ToString();

            cmd.ExecuteNonQuery();
            context.Log(ActionLogLevel.Information, "OK\n");
            result.IncrementSuccess();
          }
        } catch (Exception ex) {
          context.Log(ActionLogLevel.Information, "\n");
          context.Log(ActionLogLevel.Error, ex.Message);
          context.Log(ActionLogLevel.Error, "\n");
          result.AddError(ex.Message);
        }
      }

      if (context.CancelToken.IsCancellationRequested) {
        ActionCanceled(context, result);
      } else {
        context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
          result.SuccessCount, result.NotFoundCount, result.ErrorCount);
      }

      context.Result.Aggregate(result);
    }

    /// <summary>
    /// For each service that is not RestartOnly and whose recorded profile differs from the target,
    /// calls the WMI Change method to set the logon account. Services already marked not installed
    /// are counted as not found without a WMI call.
    /// </summary>
    void SetLogonUsers(ServiceProfile profile, IActionContext context)
    {
      context.Log(ActionLogLevel.Highlight, "Changing services profile:\n");
      ActionResult result = new ActionResult();

      foreach (ServiceElement service in _services) {
        if (context.CancelToken.IsCancellationRequested)
          break;

        if (service.RestartOnly)
          continue;

        ServiceProfile currentProfile = null;
        if (_profilesByService.ContainsKey(service.Name))
          currentProfile = _profilesByService[service.Name];

        // The comparison uses ==; a service already on the target profile is skipped silently and
        // not counted.
        if (currentProfile == profile)
          continue;

        context.Log(ActionLogLevel.Information, "    - {0}...", service.Display);
        context.CancelToken.WaitHandle.WaitOne(750);

        if (service.Installed) {
          string path = string.Format("Win32_Service=\"{0}\"", service.Name);
          using (ManagementObject managementObject = new ManagementObject(path))
            try {
              ManagementBaseObject inParams = managementObject.GetMethodParameters("Change");
              // For LocalSystem the StartName is the enum value's name; other account types use
              // the profile's string form.
              if (ServiceAccountType.LocalSystem == profile.AccountType) {
                inParams["StartName"] = profile.AccountType.ToString();
              } else {
                inParams["StartName"] = profile.ToString();
              }
              // Only a specific account needs a password; built-in accounts get an empty one.
              if (ServiceAccountType.Other == profile.AccountType) {
                inParams["StartPassword"] = profile.Password;
              } else {
                inParams["StartPassword"] = "";
              }

              ManagementBaseObject outParams = managementObject.InvokeMethod("Change",
                inParams, null);
              
              int returnValue = Convert.ToInt32(outParams.Properties["ReturnValue"].Value);
              // A return value of 21 gets one retry with the same parameters; any nonzero value
              // left after that is logged as "Error: n".
              if (21 == returnValue) {
                // give it another chance
                outParams = managementObject.InvokeMethod("Change", inParams, null);
                returnValue = Convert.ToInt32(outParams.Properties["ReturnValue"].Value);
              }

              if (0 != returnValue) {
                var error = string.Format("Error: {0}", returnValue);
                context.Log(ActionLogLevel.Information, "\n");
                context.Log(ActionLogLevel.Error, error);
                context.Log(ActionLogLevel.Error, "\n");
                result.AddError(error);
              } else {
                // Recording the new profile lets a repeat run skip this service and makes
                // CurrentProfile reflect the change.
                _profilesByService[service.Name] = profile;
                context.Log(ActionLogLevel.Information, "OK\n");
                result.IncrementSuccess();
              }
            } catch(ManagementException ex) {
              if (ManagementStatus.NotFound == ex.ErrorCode) {
                context.Log(ActionLogLevel.Error, "NotFound\n");
                service.Installed = false;
                result.IncrementNotFound();
              } else {
                context.Log(ActionLogLevel.Information, "\n");
                context.Log(ActionLogLevel.Error, ex.Message);
                context.Log(ActionLogLevel.Error, "\n");
                result.AddError(ex.Message);
              }
            } catch(Exception ex) {
              context.Log(ActionLogLevel.Information, "\n");
              context.Log(ActionLogLevel.Error, ex.Message);
              context.Log(ActionLogLevel.Error, "\n");
              result.AddError(ex.Message);
            }
        } else {
          context.Log(ActionLogLevel.Error, "NotFound\n");
          result.IncrementNotFound();
        }
      }

      if (context.CancelToken.IsCancellationRequested) {
        ActionCanceled(context, result);
      } else {
        context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
          result.SuccessCount, result.NotFoundCount, result.ErrorCount);
      }

      context.Result.Aggregate(result);
    }

    /// <summary>
    /// Grants the account launch access on each configured DCOM application id. A SID is obtained
    /// for each item and disposed with it. An id with no launch permission entry counts as not
    /// found.
    /// </summary>
    void SetLaunchPermissions(ServiceProfile profile, IActionContext context)
    {
      context.Log(ActionLogLevel.Highlight, "Setting DCOM Launch Permissions:\n");
      ActionResult result = new ActionResult();

      foreach (DComElement item in _dcom) {
        if (context.CancelToken.IsCancellationRequested)
          break;

        context.Log(ActionLogLevel.Information, "    - {0}...", item.Display);
        context.CancelToken.WaitHandle.WaitOne(750);
        try {
          using (SecurityIdentifier sid = profile.GetSid()) {
            // The id is formatted with the "B" specifier and upper-cased before lookup.
            using (LaunchPermission lp = LaunchPermission.OpenAppId(item.Id.ToString("B").ToUpper())) {
              // execute, local execute and local activation
              lp.AddAccessAllowed(sid, 11u);
            }
          }
          context.Log(ActionLogLevel.Information, "OK\n");
          result.IncrementSuccess();
        } catch (LaunchPermissionNotFoundException) {
          context.Log(ActionLogLevel.Error, "NotFound\n");
          result.IncrementNotFound();
        } catch (Exception ex) {
          context.Log(ActionLogLevel.Information, "\n");
          context.Log(ActionLogLevel.Error, ex.Message);
          context.Log(ActionLogLevel.Error, "\n");
          result.AddError(ex.Message);
        }
      }

      if (context.CancelToken.IsCancellationRequested) {
        ActionCanceled(context, result);
      } else {
        context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
          result.SuccessCount, result.NotFoundCount, result.ErrorCount);
      }
      context.Result.Aggregate(result);
    }

    /// <summary>
    /// Runs aspnet_regiis.exe from the current runtime's directory with -ga and the account name,
    /// polling every _waitingStep ms until the process exits or the user cancels. Results go
    /// straight into context.Result rather than into a step-local result, and no summary line is
    /// printed.
    /// </summary>
    void RegisterAspnet(ServiceProfile profile, IActionContext context)
    {
      context.Log(ActionLogLevel.Highlight, "Registering profile as aspnet user:\n");

      if (context.CancelToken.IsCancellationRequested) {
        ActionCanceled(context, context.Result);
        return;
      }

      try {
        Process process = new Process();
        process.EnableRaisingEvents = false;
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.FileName = Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), "aspnet_regiis.exe");
        // Double quotes are stripped so the name stays one quoted argument: DOMAIN\svc becomes -ga
        // "DOMAIN\svc".
        process.StartInfo.Arguments = string.Format("-ga \"{0}\"", profile.ToString().Replace("\"", ""));
        context.Log(ActionLogLevel.Information, "Command Line: {0} {1}\n",
          process.StartInfo.FileName, process.StartInfo.Arguments);

        process.Start();
        while (!process.HasExited && !context.CancelToken.IsCancellationRequested) {
          context.CancelToken.WaitHandle.WaitOne(_waitingStep);
        }
        // On cancel the loop exits before the process does, so ExitCode is not read.
        if (context.CancelToken.IsCancellationRequested) {
          ActionCanceled(context, context.Result);
        } else if (0 != process.ExitCode) {
          string error = String.Format("The process exited with code {0}", process.ExitCode);
          context.Log(ActionLogLevel.Error, error);
          context.Log(ActionLogLevel.Error, "\n\n");
          context.Result.AddError(error);
        } else {
          context.Log(ActionLogLevel.Highlight, "Operation successful\n\n");
          context.Result.IncrementSuccess();
        }
      } catch (Exception ex) {
        context.Log(ActionLogLevel.Error, ex.Message);
        context.Log(ActionLogLevel.Error, "\n\n");
        context.Result.AddError(ex.Message);
      }
    }

    /// <summary>
    /// For a specific account the pool runs as that user with its password. Any other account type,
    /// LocalSystem included, sets the pool to NetworkService. Pools missing from the server count
    /// as not found.
    /// </summary>
    void SetAppPoolIdentity(ServiceProfile profile, IActionContext context)
    {
      context.Log(ActionLogLevel.Highlight, "Changing Application Pool identity:\n");
      ActionResult result = new ActionResult();

      using (ServerManager wm = new ServerManager()) {
        foreach (AppPoolElement app in _appPools) {
          if (context.CancelToken.IsCancellationRequested)
            break;

          context.Log(ActionLogLevel.Information, "    - {0}...", app.Display);
          context.CancelToken.WaitHandle.WaitOne(750);
          try {
            // The Any check comes first, so a missing pool is reported as not found instead of
            // going through the indexer.
            if (wm.ApplicationPools.Any(p => p.Name == app.Name)) {
              ApplicationPool pool = wm.ApplicationPools[app.Name];
              if (ServiceAccountType.Other == profile.AccountType) {
                pool.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;
                pool.ProcessModel.UserName = profile.ToString();
                pool.ProcessModel.Password = profile.Password;
              } else {
                pool.ProcessModel.IdentityType = ProcessModelIdentityType.NetworkService;
              }

              // Changes are committed per pool, so pools updated before a later failure or cancel
              // keep their new identity.
              wm.CommitChanges();

              context.Log(ActionLogLevel.Information, "OK\n");
              result.IncrementSuccess();
            } else {
              context.Log(ActionLogLevel.Error, "NotFound\n");
              result.IncrementNotFound();
            }
          } catch (Exception ex) {
            context.Log(ActionLogLevel.Information, "\n");
            context.Log(ActionLogLevel.Error, ex.Message);
            context.Log(ActionLogLevel.Error, "\n");
            result.AddError(ex.Message);
          }
        }
      }

      if (context.CancelToken.IsCancellationRequested) {
        ActionCanceled(context, result);
      } else {
        context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
          result.SuccessCount, result.NotFoundCount, result.ErrorCount);
      }
      context.Result.Aggregate(result);
    }

    /// <summary>
    /// Runs only when the task manager service is installed. A specific account passes its
    /// credentials to the COM object; other account types pass empty strings. Like RegisterAspnet,
    /// it records directly in context.Result.
    /// </summary>
    void SetTasksDefaultProfile(ServiceProfile profile, IActionContext context)
    {
      context.Log(ActionLogLevel.Highlight, "Changing Task Manager Default Profile...");

      if (context.CancelToken.IsCancellationRequested) {
        ActionCanceled(context, context.Result);
        return;
      }

      context.CancelToken.WaitHandle.WaitOne(750);
      if (IsServiceInstalled("D7TaskManager")) {
        try {
          D7TASKMANAGERLib.D7TaskManagerX tasks = new D7TASKMANAGERLib.D7TaskManagerX();

          if (ServiceAccountType.Other == profile.AccountType) {
            tasks.SetAccountInformation(profile.ToString(), profile.Password);
          } else {
            tasks.SetAccountInformation("", "");
          }
          context.Log(ActionLogLevel.Highlight, "OK\n\n");
          context.Result.IncrementSuccess();
        } catch (Exception ex) {
          context.Log(ActionLogLevel.Information, "\n");
          context.Log(ActionLogLevel.Error, ex.Message);
          context.Log(ActionLogLevel.Error, "\n\n");
          context.Result.AddError(ex.Message);
        }
      } else {
        context.Log(ActionLogLevel.Warning, "\nTask Manager not found. Skipping step.\n\n");
        context.Result.IncrementNotFound();
      }
    }

    /// <summary>
    /// Polls until the status matches, the time budget runs out or cancellation is signaled,
    /// printing a dot each time another tenth of the budget has elapsed. elapsed counts polling
    /// intervals rather than measured time. With 120000 ms and 500 ms intervals, a dot appears
    /// every 24 iterations, ten in all.
    /// </summary>
    bool ServiceWaitForStatus(ServiceController service, ServiceControllerStatus status, 
      int milliseconds, IActionContext context)
    {
      int elapsed = 0, step = milliseconds / 10;
      while (elapsed < milliseconds && !context.CancelToken.IsCancellationRequested) {
        // Once the status matches, later iterations skip the wait, so the loop quickly uses up the
        // rest of the budget while printing the remaining dots. That keeps the dot count at ten,
        // the same as the ten dots the error branches of StopServices and StartServices print.
        if (service.Status != status) {
          context.CancelToken.WaitHandle.WaitOne(_waitingStep);
          service.Refresh();
        }
        elapsed += _waitingStep;
        if (elapsed >= step) {
          context.Log(ActionLogLevel.Information, ".");
          step += milliseconds / 10;
        }
      }

      // The result reflects the last refreshed status, so a cancel during the wait usually returns
      // false.
      return service.Status == status;
    }

    /// <summary>
    /// Stops installed services in descending StartOrder, so services started last are stopped
    /// first: orders 1, 2, 3 are stopped as 3, 2, 1. Each service gets up to 120000 ms to reach
    /// Stopped.
    /// </summary>
    void StopServices(IActionContext context)
    {
      const int ERROR_SERVICE_NOT_ACTIVE  = 1062;
      const int ERROR_SERVICE_DOES_NOT_EXIST = 1060;

      context.Log(ActionLogLevel.Highlight, "Stopping services:\n");
      ActionResult result = new ActionResult();

      foreach (ServiceElement service in _services.OrderBy(a => -a.StartOrder)) {
        if (context.CancelToken.IsCancellationRequested)
          break;

        if (service.Installed) {
          context.Log(ActionLogLevel.Information, "    - {0}", service.Display);
          try {
            using (ServiceController controller = new ServiceController(service.Name)) {
              // ServiceController reports failures as an exception whose inner Win32Exception
              // carries the native code examined below.
              controller.Stop();

              if (!ServiceWaitForStatus(controller, ServiceControllerStatus.Stopped, 120000, context)) {
                context.Log(ActionLogLevel.Information, "\n");
                // A cancel during the wait ends the loop; the cancellation is then logged once,
                // after it.
                if (context.CancelToken.IsCancellationRequested)
                  break;

                string message = @"The service did not respond to the request in a timely fashion.";
                context.Log(ActionLogLevel.Error, message);
                context.Log(ActionLogLevel.Error, "\n");
                result.AddError(message);
              } else {
                context.Log(ActionLogLevel.Information, "OK\n");
                result.IncrementSuccess();
              }
            }
          } catch (Exception ex) {
            int error = -1;
            Win32Exception inner = ex.InnerException as Win32Exception;
            if (inner != null)
              error = inner.NativeErrorCode;
            // A service that is not running counts as a success since it is already stopped. A
            // service that does not exist is marked not installed, so StartServices skips it.
            switch (error) {
              case ERROR_SERVICE_DOES_NOT_EXIST:
                context.Log(ActionLogLevel.Information, "..........");
                context.Log(ActionLogLevel.Error, "NotFound\n");
                service.Installed = false;
                result.IncrementNotFound();
                break;
              case ERROR_SERVICE_NOT_ACTIVE:
                context.Log(ActionLogLevel.Information, "..........NotStarted\n");
                result.IncrementSuccess();
                break;
              default:
                context.Log(ActionLogLevel.Information, "\n");
                context.Log(ActionLogLevel.Error, ex.Message);
                context.Log(ActionLogLevel.Error, "\n");
                result.AddError(ex.Message);
                break;
            }
          }
        }
      }// foreach

      if (context.CancelToken.IsCancellationRequested) {
        ActionCanceled(context, result);
      } else {
        context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
          result.SuccessCount, result.NotFoundCount, result.ErrorCount);
      }

      context.Result.Aggregate(result);
    }

    /// <summary>
    /// Starts installed services in ascending StartOrder, the reverse of the stop order, each with
    /// up to 120000 ms to reach Running. A service found missing is marked not installed, and one
    /// already running counts as a success.
    /// </summary>
    void StartServices(IActionContext context)
    {
      const int ERROR_SERVICE_ALREADY_RUNNING = 1056;
      const int ERROR_SERVICE_DOES_NOT_EXIST = 1060;

      context.Log(ActionLogLevel.Highlight, "Starting services:\n");
      ActionResult result = new ActionResult();

      foreach (ServiceElement service in _services.OrderBy(a => a.StartOrder)) {
        if (context.CancelToken.IsCancellationRequested)
          break;

        if (service.Installed) {
          context.Log(ActionLogLevel.Information, "    - {0}", service.Display);
          try {
            using (ServiceController controller = new ServiceController(service.Name)) {
              controller.Start();

              if (!ServiceWaitForStatus(controller, ServiceControllerStatus.Running, 120000, context)) {
                context.Log(ActionLogLevel.Information, "\n");
                if (context.CancelToken.IsCancellationRequested)
                  break;

                string message = @"The service did not respond to the request in a timely fashion.";
                context.Log(ActionLogLevel.Error, message);
                context.Log(ActionLogLevel.Error, "\n");
                result.AddError(message);
              } else {
                context.Log(ActionLogLevel.Information, "OK\n");
                result.IncrementSuccess();
              }
            }
          } catch (Exception ex) {
            int error = -1;
            // When an inner Win32Exception is present, its message replaces the outer one in the
            // log and the result.
            string message = ex.Message;
            Win32Exception inner = ex.InnerException as Win32Exception;
            if (inner != null) {
              error = inner.NativeErrorCode;
              message = inner.Message;
            }

            switch (error) {
              case ERROR_SERVICE_ALREADY_RUNNING:
                context.Log(ActionLogLevel.Information, "..........AlreadyRunning\n");
                result.IncrementSuccess();
                break;
              case ERROR_SERVICE_DOES_NOT_EXIST:
                context.Log(ActionLogLevel.Information, "..........");
                context.Log(ActionLogLevel.Error, "NotFound\n");
                service.Installed = false;
                result.IncrementNotFound();
                break;
              default:
                context.Log(ActionLogLevel.Information, "\n");
                context.Log(ActionLogLevel.Error, message);
                context.Log(ActionLogLevel.Error, "\n");
                result.AddError(message);
                break;
            }
          }
        }
      }

      if (context.CancelToken.IsCancellationRequested) {
        ActionCanceled(context, result);
      } else {
        context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
          result.SuccessCount, result.NotFoundCount, result.ErrorCount);
      }
      context.Result.Aggregate(result);
    }
  }
}
