/*
 * Switches the Windows account used by configured services, IIS application pools, DCOM
 * applications, SQL Server databases and a task manager COM component, then restarts the services.
 * FindComponents must run first. It loads the configured component lists and reads each service's
 * current logon account through WMI, and ConfigureServices later reads and updates that shared
 * state. ConfigureServices runs its steps in a fixed order, and some steps run only for a custom
 * account. Each step counts successes, not-found items and errors, logs a summary, adds them to
 * the context result, and checks the cancellation token between items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using ZalviRo.Windows.Security;
using ZalviRo.Configuration.Common;
using ZalviRo.Configuration.Repositories;
using Microsoft.Win32;
using Microsoft.Web.Administration;
using System.Security.AccessControl;
using System.ServiceProcess;
using D7TASKMANAGERLib;

namespace ZalviRo.Configuration.SvcProfileWizard
{
	/// <summary>
	/// Keeps the component lists and the per-service profiles between FindComponents and
	/// ConfigureServices, so both calls must use the same instance. All four lists stay null until
	/// LoadConfiguration fills them.
	/// </summary>
	internal class ZalviRoServicesManager
	{
        /// <summary>
        /// Services from configuration. GetLogonUsers, SetLogonUsers, StopServices and
        /// StartServices clear an entry's Installed flag when they find the service missing, and
        /// the steps that check the flag then skip that service.
        /// </summary>
        private List<ServiceElement> _services;
        /// <summary>
        /// DCOM applications whose launch permission is extended. LoadConfiguration sets this list
        /// together with the other three.
        /// </summary>
        private List<DComElement> _dcom;
        /// <summary>
        /// IIS application pools whose identity is switched to the chosen account.
        /// </summary>
        private List<AppPoolElement> _appPools;
        /// <summary>
        /// Databases in which the account gets a user mapped to its login and membership in
        /// db_owner.
        /// </summary>
        private List<DatabaseElement> _databases;

        /// <summary>
        /// Logon profile read from WMI, keyed by service name. SetLogonUsers overwrites an entry
        /// after a successful change, so a repeated run skips services already on the target
        /// profile. RestartOnly services and services not found have no entry.
        /// </summary>
        private Dictionary<string, ServiceProfile> _profilesByService;

        /// <summary>
        /// Returns whichever profile the dictionary enumerates first. It is null before
        /// FindComponents has run or when no service profile could be read. The profiles of the
        /// other services are not compared.
        /// </summary>
        public ServiceProfile CurrentProfile 
        {
            get 
            {
                return _profilesByService == null ? null : _profilesByService.Values.FirstOrDefault();
            }
        }

        /// <summary>
        /// Looks a service up by exact name in the configured list. A name missing from
        /// configuration counts as not installed, and so does an entry whose Installed flag was
        /// cleared.
        /// </summary>
        private bool IsServiceInstalled(string name)
        {
            var service = _services.FirstOrDefault(s => s.Name == name);
            return service == null ? false : service.Installed;
        }

        /// <summary>
        /// Poll interval in milliseconds, used while waiting for aspnet_regiis to exit and while
        /// waiting for a service to reach a status.
        /// </summary>
        private int _waitingStep = 500;

        /// <summary>
        /// Loads configuration, then reads the current logon accounts unless cancellation was
        /// requested in between. A cancellation is recorded as an error, and on a first call it
        /// leaves the profile map null.
        /// </summary>
        public void FindComponents(IActionContext context)
        {
            LoadConfiguration(context);
            if (context.CancelToken.IsCancellationRequested)
            {
                ActionCanceled(context, context.Result);
                return;
            }

            GetLogonUsers(context);
        }

        private void LoadConfiguration(IActionContext context)
        {
            try
            {
                // Opens the configuration file of the running executable at the level that applies
                // to all users.
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                ComponentsSection section = config.GetSection("components") as ComponentsSection;

                if (section != null)
                {
                    // Copies each configuration collection into a typed list.
                    _services = section.Services.Cast<ServiceElement>().ToList();
                    _dcom = section.DCom.Cast<DComElement>().ToList();
                    _appPools = section.ApplicationPools.Cast<AppPoolElement>().ToList();
                    _databases = section.Databases.Cast<DatabaseElement>().ToList();

                    // The whole load counts as a single success in the context result.
                    context.Result.IncrementSuccess();
                }
                else
                {
                    // A missing section leaves all four lists null and is counted as one error.
                    context.Result.AddError("No configuration data found.");
                }
            }
            catch (ConfigurationErrorsException ex)
            {
                // Configuration errors and any other failure are recorded instead of thrown, so
                // FindComponents still moves on to reading logon accounts.
                context.Result.AddError("Cannot Load configuration: " + ex.Message);
            }
            catch (Exception ex)
            {
                context.Result.AddError("Unexpected error while loading configuration: " + ex.Message);
            }
        }

        private void GetLogonUsers(IActionContext context)
        {
            // Recreated on every call, so profiles from an earlier scan are dropped.
            _profilesByService = new Dictionary<string, ServiceProfile>();

            // Without loaded configuration the map stays empty and no service is queried.
            if (_services == null)
            {
                return;
            }

            foreach (ServiceElement service in _services)
            {
                if (context.CancelToken.IsCancellationRequested)
                {
                    ActionCanceled(context, context.Result);
                    return;
                }

                // RestartOnly services are only stopped and started, so their account is not read.
                if (!service.RestartOnly)
                {
                    // Binds to the Win32_Service instance by its key path. The object is fetched
                    // from WMI on first property access, which is why that access sits inside the
                    // try below.
                    using (ManagementObject ms = new ManagementObject(string.Format("Win32_Service=\"{0}\"", service.Name)))
                    {
                        try
                        {
                            // StartName holds the account the service logs on as. A service name
                            // already in the map makes Add throw an ArgumentException, which this
                            // catch does not handle.
                            ServiceProfile profile = ServiceProfile.FromStartName((string)ms["StartName"]);
                            _profilesByService.Add(service.Name, profile);
                            context.Result.IncrementSuccess();
                        }
                        catch (ManagementException ex)
                        {
                            // A missing service has its Installed flag cleared, so later steps
                            // report it as not found without calling WMI again.
                            if (ex.ErrorCode == ManagementStatus.NotFound)
                            {
                                service.Installed = false;
                                context.Result.IncrementNotFound();
                            }
                            else
                            {
                                // Any other WMI failure is recorded as an error, and the service
                                // keeps no profile entry.
                                context.Result.AddError(ex.Message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the chosen profile in a fixed order. The account gets its rights and SQL access
        /// before the services switch to it, and services are stopped and started last so they come
        /// up under the new logon. Cancellation ends the sequence after the current step, which has
        /// already logged it, so the final summary line is not written.
        /// </summary>
        public void ConfigureServices(ServiceProfile profile, IActionContext context)
        {
            // Only a custom account needs logon rights, registry and folder access, and a SQL
            // login.
            if (ServiceAccountType.Other == profile.AccountType)
            {
                ConfigureUserRights(profile, context);
                if (context.CancelToken.IsCancellationRequested)
                {
                    return;
                }

                ConfigureSQLServer(profile, context);
                if (context.CancelToken.IsCancellationRequested)
                {
                    return;
                }
            }

            SetLogonUsers(profile, context);
            if (context.CancelToken.IsCancellationRequested)
            {
                return;
            }

            // The ASP.NET registration, like the DCOM step below, applies only to a custom
            // account.
            if (ServiceAccountType.Other == profile.AccountType)
            {
                RegisterAspnet(profile, context);
                if (context.CancelToken.IsCancellationRequested)
                {
                    return;
                }
            }

            // Runs for every account type. Built-in accounts switch the pools to the
            // NetworkService identity.
            SetAppPoolIdentity(profile, context);
            if (context.CancelToken.IsCancellationRequested)
            {
                return;
            }

            if (ServiceAccountType.Other == profile.AccountType)
            {
                SetLaunchPermissions(profile, context);
                if (context.CancelToken.IsCancellationRequested)
                {
                    return;
                }
            }

            // Runs for every account type. Built-in accounts clear the stored task credentials.
            SetTasksDefaultProfile(profile, context);
            if (context.CancelToken.IsCancellationRequested)
            {
                return;
            }

            // Stopping comes after all configuration changes, so the restart picks them up.
            StopServices(context);
            if (context.CancelToken.IsCancellationRequested)
            {
                return;
            }

            StartServices(context);

            // ErrorCount sums the errors aggregated from every step that ran.
            if (context.Result.ErrorCount > 0)
            {
                context.Log(ActionLogLevel.CriticalError, "The operation completed with {0} errors.", context.Result.ErrorCount);
            }
            else
            {
                context.Log(ActionLogLevel.Highlight, "The operation completed successfully.");
            }
        }

        /// <summary>
        /// Logs the cancellation and records it as an error in the given result, so a cancelled
        /// step shows at least one failure in its totals.
        /// </summary>
        private void ActionCanceled(IActionContext context, ActionResult result)
        {
            string text = "Operation canceled by the user.";

            context.Log(ActionLogLevel.CriticalError, text);
            context.Log(ActionLogLevel.CriticalError, "\n\n");
            result.AddError(text);
        }

        /// <summary>
        /// Reorders a DACL into canonical order: explicit denies, explicit object denies, explicit
        /// allows, explicit object allows, then inherited entries. The managed access-control
        /// classes refuse to modify a list that is not canonical.
        /// </summary>
        private static void CanonicalizeAccesRules(NativeObjectSecurity objectSecurity)
        {
            if (objectSecurity == null)
            {
                throw new ArgumentNullException("objectSecurity");
            }
            // A list that is already canonical is left untouched.
            if (objectSecurity.AreAccessRulesCanonical)
            {
                return;
            }

            // Works on the SDDL text of the access section only, so owner, group and audit data
            // are not rewritten.
            RawSecurityDescriptor sd = new RawSecurityDescriptor(objectSecurity.GetSecurityDescriptorSddlForm(AccessControlSections.Access));

            // One bucket per canonical group. Object ACE types get their own bucket after the
            // plain entries of the same kind.
            List<CommonAce> deniedAces = new List<CommonAce>();
            List<CommonAce> objectDeniedAces = new List<CommonAce>();
            List<CommonAce> inheritedAces = new List<CommonAce>();
            List<CommonAce> allowedAces = new List<CommonAce>();
            List<CommonAce> objectAllowedAces = new List<CommonAce>();

            foreach (CommonAce item in sd.DiscretionaryAcl)
            {
                // Inherited entries keep their relative order and always go last, whatever their
                // type.
                if (((item.AceFlags & AceFlags.Inherited) == AceFlags.Inherited))
                {
                    inheritedAces.Add(item);
                }
                else
                {
                    switch (item.AceType)
                    {
                        case AceType.AccessAllowed:
                            allowedAces.Add(item);
                            break;
                        case AceType.AccessDenied:
                            deniedAces.Add(item);
                            break;
                        case AceType.AccessAllowedObject:
                            objectAllowedAces.Add(item);
                            break;
                        case AceType.AccessDeniedObject:
                            objectDeniedAces.Add(item);
                            break;
                        // ACE types not listed here are not copied, and the count check below then
                        // cancels the rewrite.
                        default:
                            break;
                    }
                }
            }

            // Example: allowed A, denied B, inherited C becomes B, A, C. aceIndex ends at 3, which
            // equals the original count, so the new list is written back.
            int aceIndex = 0;
            // The new ACL reuses the old revision, and its capacity is the old entry count.
            RawAcl newDacl = new RawAcl(sd.DiscretionaryAcl.Revision, sd.DiscretionaryAcl.Count);

            deniedAces.ForEach(x =>
            {
                newDacl.InsertAce(aceIndex++, x);
            });
            objectDeniedAces.ForEach(x =>
            {
                newDacl.InsertAce(aceIndex++, x);
            });
            allowedAces.ForEach(x =>
            {
                newDacl.InsertAce(aceIndex++, x);
            });
            objectAllowedAces.ForEach(x =>
            {
                newDacl.InsertAce(aceIndex++, x);
            });
            inheritedAces.ForEach(x =>
            {
                newDacl.InsertAce(aceIndex++, x);
            });

            // If the switch dropped any entry, the descriptor is left as it was rather than losing
            // entries.
            if (aceIndex != sd.DiscretionaryAcl.Count)
            {
                return;
            }

            sd.DiscretionaryAcl = newDacl;
            // Writes the reordered list into the in-memory security object only. The caller still
            // has to apply it to the key or directory.
            objectSecurity.SetSecurityDescriptorSddlForm(sd.GetSddlForm(AccessControlSections.Access), AccessControlSections.Access);
        }

        /// <summary>
        /// Gives an identity full control on two fixed subkeys of HKEY_LOCAL_MACHINE in the default
        /// registry view. The first key is opened with full rights; the second is created when it
        /// is absent.
        /// </summary>
        private void GrantFullControlToRegistryKey(RegistryHive hive, string path, string identity)
        {
            using (RegistryKey regkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
            {
                // OpenSubKey returns null for a missing key, so GetAccessControl then throws and
                // the caller records the error.
                using (RegistryKey srvPath = regkey.OpenSubKey(
                    @"SOFTWARE\GalbeZo\XMLCS",
                    RegistryKeyPermissionCheck.ReadWriteSubTree,
                    RegistryRights.FullControl))
                {
                    RegistrySecurity securityRules = srvPath.GetAccessControl();

                    // Protection blocks inheritance from the parent key while keeping the rules
                    // currently inherited, so existing access is preserved.
                    securityRules.SetAccessRuleProtection(true, true);
                    // Canonical order must be restored before the rule can be changed below.
                    CanonicalizeAccesRules(securityRules);

                    // ContainerInherit passes the grant down to subkeys.
                    RegistryAccessRule newRule = new RegistryAccessRule(
                            identity,
                            RegistryRights.FullControl,
                            InheritanceFlags.ContainerInherit,
                            PropagationFlags.None,
                            AccessControlType.Allow);
                    // ResetAccessRule removes every existing rule for this identity and then adds
                    // this one, so a second run does not stack rules.
                    securityRules.ResetAccessRule(newRule);
                    // Nothing changes on the key until SetAccessControl writes the edited rules.
                    srvPath.SetAccessControl(securityRules);
                }

                // CreateSubKey opens the key or creates it when missing, so this half does not
                // fail on an absent key.
                using (RegistryKey drvPath = regkey.CreateSubKey(
                    @"SOFTWARE\DataSet\ZalviRo Data Access Driver",
                    RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    RegistrySecurity securityRules = drvPath.GetAccessControl();

                    securityRules.SetAccessRuleProtection(true, true);
                    CanonicalizeAccesRules(securityRules);

                    RegistryAccessRule newRule = new RegistryAccessRule(
                            identity,
                            RegistryRights.FullControl,
                            InheritanceFlags.ContainerInherit,
                            PropagationFlags.None,
                            AccessControlType.Allow);
                    securityRules.ResetAccessRule(newRule);
                    drvPath.SetAccessControl(securityRules);
                }
            }
        }

        /// <summary>
        /// Makes sure the folder exists and gives the identity full control that new files and
        /// subfolders inherit. Inheritance from the parent folder is cut, while the rules already
        /// inherited are kept.
        /// </summary>
        private void GrantFullControlToDirectory(string path, string identity)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            var dirInfo = new DirectoryInfo(path);
            // Rules are edited on a copy read from the folder and take effect only through
            // SetAccessControl below.
            DirectorySecurity dirSecurity = dirInfo.GetAccessControl();

            dirSecurity.SetAccessRuleProtection(true, true);
            CanonicalizeAccesRules(dirSecurity);

            // ContainerInherit plus ObjectInherit, with no propagation flags, applies the grant to
            // the folder, its subfolders and its files.
            FileSystemAccessRule newAccessRule = new FileSystemAccessRule(
                    identity,
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow);
            dirSecurity.ResetAccessRule(newAccessRule);
            dirInfo.SetAccessControl(dirSecurity);
        }

        /// <summary>
        /// Runs up to three independent grants. Each is skipped on cancellation and has its own
        /// try, so one failure does not stop the others. The header is written once, before the
        /// first grant that runs, and the summary only if some grant ran.
        /// </summary>
        private void ConfigureUserRights(ServiceProfile profile, IActionContext context)
        {
            bool hasStep = false;
            var result = new ActionResult();

            if (!context.CancelToken.IsCancellationRequested)
            {
                // Rights are granted only when at least one of the two logon rights is missing,
                // and then both are granted together.
                if (!profile.CanLogonAsService() || !profile.CanLogonAsBatch())
                {
                    if (!hasStep)
                    {
                        context.Log(ActionLogLevel.Highlight, "Modifying rights of user {0}:\n", profile.User);
                        hasStep = true;
                    }

                    try
                    {
                        context.Log(ActionLogLevel.Information, "    - Granting Logon rights...");

                        // Pauses up to 750 ms and returns early if cancellation is signalled. The
                        // per-item steps below pause the same way.
                        context.CancelToken.WaitHandle.WaitOne(750);

                        // The account's SID is resolved from the profile and disposed once the
                        // rights are added.
                        using (SecurityIdentifier security = profile.GetSid())
                        {
                            security.AddAccountRights(new string[] { "SeServiceLogonRight", "SeBatchLogonRight" });
                        }

                        context.Log(ActionLogLevel.Highlight, "OK\n");

                        result.IncrementSuccess();
                    }
                    catch (Exception ex)
                    {
                        context.Log(ActionLogLevel.Information, "\n");
                        context.Log(ActionLogLevel.Error, ex.Message);
                        context.Log(ActionLogLevel.Error, "\n");
                        result.AddError(ex.Message);
                    }
                }
            }

            // Registry access is granted only when the service checked here is in configuration
            // and still marked installed.
            if (!context.CancelToken.IsCancellationRequested && IsServiceInstalled("XMLConfSrv"))
            {
                if (!hasStep)
                {
                    context.Log(ActionLogLevel.Highlight, "Modifying rights of user {0}:\n", profile.User);
                    hasStep = true;
                }

                try
                {
                    context.Log(ActionLogLevel.Information, "    - Modifying registry permissions...");

                    context.CancelToken.WaitHandle.WaitOne(750);
                    // The account is passed in the profile's string form, the same form used for
                    // the SQL login and the service StartName.
                    GrantFullControlToRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\GalbeZo\XMLCS", profile.ToString());

                    context.Log(ActionLogLevel.Highlight, "OK\n");

                    result.IncrementSuccess();
                }
                catch (Exception ex)
                {
                    context.Log(ActionLogLevel.Information, "\n");
                    context.Log(ActionLogLevel.Error, ex.Message);
                    context.Log(ActionLogLevel.Error, "\n");
                    result.AddError(ex.Message);
                }
            }

            ISettingProperty settings = new ZalviRo.Configuration.Common.Settings();

            if (!context.CancelToken.IsCancellationRequested && IsServiceInstalled("NRFilterEngine"))
            {
                if (!hasStep)
                {
                    context.Log(ActionLogLevel.Highlight, "Modifying rights of user {0}:\n", profile.User);
                    hasStep = true;
                }

                try
                {
                    context.Log(ActionLogLevel.Information, "    - Modifying Error Agent Storage Folder security...");

                    context.CancelToken.WaitHandle.WaitOne(750);

                    // The folder path comes from a settings property. If the value is missing, the
                    // folder calls throw, and the catch below records the error.
                    string filefolder = settings.GetProperty("zalviro.quavevio.agents.error.storage.filefolder");

                    GrantFullControlToDirectory(filefolder, profile.ToString());

                    context.Log(ActionLogLevel.Highlight, "OK\n");

                    result.IncrementSuccess();
                }
                catch (Exception ex)
                {
                    context.Log(ActionLogLevel.Information, "\n");
                    context.Log(ActionLogLevel.Error, ex.Message);
                    context.Log(ActionLogLevel.Error, "\n");
                    result.AddError(ex.Message);
                }
            }

            // When no grant ran the step stays silent, but its empty result is still aggregated.
            if (hasStep)
            {
                if (context.CancelToken.IsCancellationRequested)
                {
                    ActionCanceled(context, result);
                }
                else
                {
                    context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
                        result.SuccessCount, result.NotFoundCount, result.ErrorCount);
                }
            }

            // Adds this step's counts into the overall result that ConfigureServices reports from.
            context.Result.Aggregate(result);
        }

        /// <summary>
        /// Creates a Windows login for the account on the server if it is missing. Then, in each
        /// configured database, it maps a user to that login and adds the user to db_owner. A
        /// failed login creation is recorded, but the databases are still processed.
        /// </summary>
        private void ConfigureSQLServer(ServiceProfile profile, IActionContext context)
        {
            context.Log(ActionLogLevel.Highlight, "Configuring SQL Server Databases:\n");
            var result = new ActionResult();

            IRepositories repositories = new ZalviRo.Configuration.Repositories.Repositories();
            // Connection settings come from the repository configured for the master database. The
            // same parameter object is reused below, with only its Database changed on each
            // iteration.
            IRepositoryParameters connectParams = repositories.GetConnectParameters(RepositorySelector.MasterDatabase);
            IBuildConnectionString connectString = new BuildSqlClientConnectionString();

            try
            {
                // The database is cleared for the server-level statement; each database iteration
                // sets it again.
                connectParams.Database = null;
                using (SqlConnection connection = new SqlConnection(connectString.BuildConnectionString(connectParams)))
                {
                    // CREATE LOGIN takes no variable for the name, so the statement is built as
                    // dynamic SQL with QUOTENAME bracketing the parameter value. The syslogins
                    // check makes a repeat run do nothing.
                    SqlCommand command = new SqlCommand(
@"
IF NOT EXISTS(SELECT loginname FROM master.dbo.syslogins where loginname = @LoginName)
BEGIN
	DECLARE @Sql nvarchar(max)
	SET @Sql = N'CREATE LOGIN ' + QUOTENAME(@LoginName) + N' FROM WINDOWS WITH DEFAULT_DATABASE=[master]'
	EXEC(@Sql)
END", connection);
                    // The login name is bound as an nvarchar parameter rather than spliced into
                    // the outer batch.
                    command.Parameters.Add("@LoginName", SqlDbType.NVarChar).Value = profile.ToString();

                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                context.Log(ActionLogLevel.Error, ex.Message);
                context.Log(ActionLogLevel.Error, "\n");
                result.AddError(ex.Message);
            }

            // Each database gets its own connection and try block, so one failing database does
            // not stop the rest.
            foreach (DatabaseElement database in _databases)
            {
                if (context.CancelToken.IsCancellationRequested)
                {
                    break;
                }

                try
                {
                    // Item lines are written without a newline; OK or the error text completes
                    // them.
                    context.Log(ActionLogLevel.Information, "    - {0}...", database.Display);

                    context.CancelToken.WaitHandle.WaitOne(750);

                    // Only the database name changes between connections built from the shared
                    // parameters.
                    connectParams.Database = database.Name;
                    using (SqlConnection connection = new SqlConnection(connectString.BuildConnectionString(connectParams)))
                    {
                        connection.Open();
                        SqlCommand command;
                        // Takes the major version before the first dot of ServerVersion.
                        // "11.00.2100" gives 11 and the ALTER ROLE ... ADD MEMBER form, which
                        // exists only from major version 11. "10.50.1600" gives 10 and
                        // sp_addrolemember.
                        if (int.Parse(connection.ServerVersion.Substring(0, connection.ServerVersion.IndexOf('.'))) >= 11)
                        {
                            // Both batches create the database user only when sysusers has no
                            // entry of that name, then add it to db_owner.
                            command = new SqlCommand(
@"
BEGIN
  DECLARE @Sql nvarchar(max)
  IF NOT EXISTS(SELECT name FROM sysusers where name = @LoginName) 
  BEGIN
    SET @Sql = N'CREATE USER ' + QUOTENAME(@LoginName) + N' FOR LOGIN ' + QUOTENAME(@LoginName)
    EXEC(@Sql)
  END
  SET @Sql = N'ALTER ROLE [db_owner] ADD MEMBER ' + QUOTENAME(@LoginName)
  EXEC(@Sql)
END");
                        }
                        else
                        {
                            command = new SqlCommand(
@"
BEGIN
  DECLARE @Sql nvarchar(max)
  IF NOT EXISTS(SELECT name FROM sysusers where name = @LoginName) 
  BEGIN
    SET @Sql = N'CREATE USER ' + QUOTENAME(@LoginName) + N' FOR LOGIN ' + QUOTENAME(@LoginName)
    EXEC(@Sql)
  END
  EXEC sp_addrolemember 'db_owner', @LoginName
END");
                        }
                        // The command was built without a connection, so it is attached to the one
                        // opened for the version check.
                        command.Connection = connection;
                        command.Parameters.Add("@LoginName", SqlDbType.NVarChar).Value = profile.ToString();
                        command.ExecuteNonQuery();

                        context.Log(ActionLogLevel.Information, "OK\n");

                        result.IncrementSuccess();
                    }
                }
                catch (Exception ex)
                {
                    context.Log(ActionLogLevel.Information, "\n");
                    context.Log(ActionLogLevel.Error, ex.Message);
                    context.Log(ActionLogLevel.Error, "\n");
                    result.AddError(ex.Message);
                }
            }

            // Cancellation is reported in place of the summary line; the counts are merged either
            // way.
            if (context.CancelToken.IsCancellationRequested)
            {
                ActionCanceled(context, result);
            }
            else
            {
                context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
                    result.SuccessCount, result.NotFoundCount, result.ErrorCount);
            }

            context.Result.Aggregate(result);
        }

        /// <summary>
        /// Changes the logon account of each configured service that is not RestartOnly, using the
        /// WMI Change method. Services whose recorded profile already matches are skipped. Services
        /// already marked missing are counted as not found without a WMI call.
        /// </summary>
        private void SetLogonUsers(ServiceProfile profile, IActionContext context)
        {
            context.Log(ActionLogLevel.Highlight, "Changing services profile:\n");
            var result = new ActionResult();

            foreach (ServiceElement service in _services)
            {
                if (context.CancelToken.IsCancellationRequested)
                {
                    break;
                }

                if (!service.RestartOnly)
                {
                    ServiceProfile oldProfile = null;
                    // A service with no recorded profile is compared against null, so it is
                    // changed.
                    if (_profilesByService.ContainsKey(service.Name))
                    {
                        oldProfile = _profilesByService[service.Name];
                    }

                    // Uses ServiceProfile's != operator. A service whose recorded profile compares
                    // equal is neither logged nor counted.
                    if (oldProfile != profile)
                    {
                        context.Log(ActionLogLevel.Information, "    - {0}...", service.Display);

                        context.CancelToken.WaitHandle.WaitOne(750);
                        if (service.Installed)
                        {
                            using (ManagementObject ms = new ManagementObject(string.Format("Win32_Service=\"{0}\"", service.Name)))
                            {
                                try
                                {
                                    ManagementBaseObject inParams = ms.GetMethodParameters(@"Change");
                                    // LocalSystem is passed by its enum member name,
                                    // "LocalSystem"; other accounts use the profile's string form.
                                    if (ServiceAccountType.LocalSystem == profile.AccountType)
                                    {
                                        inParams[@"StartName"] = profile.AccountType.ToString();
                                    }
                                    else
                                    {
                                        inParams[@"StartName"] = profile.ToString();
                                    }

                                    // Only a custom account carries a password; built-in accounts
                                    // get an empty one.
                                    if (ServiceAccountType.Other == profile.AccountType)
                                    {
                                        inParams[@"StartPassword"] = profile.Password;
                                    }
                                    else
                                    {
                                        inParams[@"StartPassword"] = "";
                                    }

                                    // Change reports its status in ReturnValue, where 0 means
                                    // success. When the first call returns 21, the same call is
                                    // made once more, and any nonzero code left is logged as
                                    // "Error: <code>".
                                    int rv = Convert.ToInt32(ms.InvokeMethod(@"Change", inParams, null).Properties["ReturnValue"].Value);
                                    if (21 == rv)
                                    {
                                        rv = Convert.ToInt32(ms.InvokeMethod(@"Change", inParams, null).Properties["ReturnValue"].Value);
                                    }
                                    if (rv != 0)
                                    {
                                        string text = string.Format("Error: {0}", rv);

                                        context.Log(ActionLogLevel.Information, "\n");
                                        context.Log(ActionLogLevel.Error, text);
                                        context.Log(ActionLogLevel.Error, "\n");
                                        result.AddError(text);
                                    }
                                    else
                                    {
                                        // Recording the new profile lets a later run skip this
                                        // service.
                                        _profilesByService[service.Name] = profile;

                                        context.Log(ActionLogLevel.Information, "OK\n");

                                        result.IncrementSuccess();
                                    }
                                }
                                catch (ManagementException exms)
                                {
                                    // A service missing at call time is marked not installed, so
                                    // the stop and start passes skip it.
                                    if (ManagementStatus.NotFound == exms.ErrorCode)
                                    {
                                        context.Log(ActionLogLevel.Error, "NotFound\n");
                                        service.Installed = false;
                                        result.IncrementNotFound();
                                    }
                                    else
                                    {
                                        context.Log(ActionLogLevel.Information, "\n");
                                        context.Log(ActionLogLevel.Error, exms.Message);
                                        context.Log(ActionLogLevel.Error, "\n");
                                        result.AddError(exms.Message);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    context.Log(ActionLogLevel.Information, "\n");
                                    context.Log(ActionLogLevel.Error, ex.Message);
                                    context.Log(ActionLogLevel.Error, "\n");
                                    result.AddError(ex.Message);
                                }
                            }
                        }
                        else
                        {
                            // Services already known to be missing are counted without contacting
                            // WMI.
                            context.Log(ActionLogLevel.Error, "NotFound\n");
                            result.IncrementNotFound();
                        }
                    }
                }
            }

            if (context.CancelToken.IsCancellationRequested)
            {
                ActionCanceled(context, result);
            }
            else
            {
                context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
                     result.SuccessCount, result.NotFoundCount, result.ErrorCount);
            }

            context.Result.Aggregate(result);
        }

        /// <summary>
        /// Adds an access-allowed entry for the account to the launch permission of each configured
        /// DCOM AppID. An AppID without such a permission counts as not found.
        /// </summary>
        private void SetLaunchPermissions(ServiceProfile profile, IActionContext context)
        {
            context.Log(ActionLogLevel.Highlight, "Setting DCOM Launch Permissions:\n");
            var result = new ActionResult();

            foreach (DComElement dcom in _dcom)
            {
                if (context.CancelToken.IsCancellationRequested)
                {
                    break;
                }

                context.Log(ActionLogLevel.Information, "    - {0}...", dcom.Display);

                context.CancelToken.WaitHandle.WaitOne(750);

                try
                {
                    using (SecurityIdentifier security = profile.GetSid())
                    {
                        // The "B" format writes the GUID in braces, and the text is upper-cased
                        // before the lookup.
                        using (LaunchPermission perms = LaunchPermission.OpenAppId(dcom.Id.ToString("B").ToUpper()))
                        {
                            perms.AddAccessAllowed(security, 11u);
                        }
                    }

                    context.Log(ActionLogLevel.Information, "OK\n");

                    result.IncrementSuccess();
                }
                catch (LaunchPermissionNotFoundException)
                {
                    context.Log(ActionLogLevel.Error, "NotFound\n");
                    result.IncrementNotFound();
                }
                catch (Exception ex)
                {
                    context.Log(ActionLogLevel.Information, "\n");
                    context.Log(ActionLogLevel.Error, ex.Message);
                    context.Log(ActionLogLevel.Error, "\n");
                    result.AddError(ex.Message);
                }
            }

            if (context.CancelToken.IsCancellationRequested)
            {
                ActionCanceled(context, result);
            }
            else
            {
                context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
                    result.SuccessCount, result.NotFoundCount, result.ErrorCount);
            }

            context.Result.Aggregate(result);
        }

        /// <summary>
        /// Runs aspnet_regiis from the current runtime's directory with -ga for the account, and
        /// waits for it while polling the cancellation token. Results go straight into the context
        /// result, so this step logs no count summary.
        /// </summary>
        private void RegisterAspnet(ServiceProfile profile, IActionContext context)
        {
            context.Log(ActionLogLevel.Highlight, "Registering profile as aspnet user:\n");

            if (context.CancelToken.IsCancellationRequested)
            {
                ActionCanceled(context, context.Result);
                return;
            }

            try
            {
                Process process = new Process();
                process.EnableRaisingEvents = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.UseShellExecute = false;

                process.StartInfo.FileName = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "aspnet_regiis.exe");
                // Double quotes are removed from the account name so it cannot end the quoted
                // argument early.
                process.StartInfo.Arguments = string.Format("-ga \"{0}\"", profile.ToString().Replace("\"", string.Empty));

                context.Log(ActionLogLevel.Information, "Command Line: {0} {1}\n", process.StartInfo.FileName, process.StartInfo.Arguments);

                process.Start();

                // Polls every _waitingStep milliseconds (500) until the process exits or
                // cancellation is requested. A cancelled wait does not end the process.
                while(!process.HasExited && !context.CancelToken.IsCancellationRequested)
                {
                    context.CancelToken.WaitHandle.WaitOne(_waitingStep);
                }

                // ExitCode is read only after exit is confirmed, because it is not available while
                // the process runs.
                if (context.CancelToken.IsCancellationRequested)
                {
                    ActionCanceled(context, context.Result);
                }
                else if (process.ExitCode != 0)
                {
                    string text = string.Format("The process exited with code {0}", process.ExitCode);

                    context.Log(ActionLogLevel.Error, text);
                    context.Log(ActionLogLevel.Error, "\n\n");
                    context.Result.AddError(text);
                }
                else
                {
                    context.Log(ActionLogLevel.Highlight, "Operation successful\n\n");

                    context.Result.IncrementSuccess();
                }
            }
            catch (Exception ex)
            {
                context.Log(ActionLogLevel.Error, ex.Message);
                context.Log(ActionLogLevel.Error, "\n\n");
                context.Result.AddError(ex.Message);
            }
        }

        /// <summary>
        /// Sets the identity of each configured IIS application pool through a single
        /// ServerManager. A custom account becomes a specific-user identity with its password; any
        /// other account type becomes NetworkService.
        /// </summary>
        private void SetAppPoolIdentity(ServiceProfile profile, IActionContext context)
        {
            context.Log(ActionLogLevel.Highlight, "Changing Application Pool identity:\n");
            var result = new ActionResult();

            using (ServerManager iisManager = new ServerManager())
            {
                foreach (AppPoolElement app in _appPools)
                {
                    if (context.CancelToken.IsCancellationRequested)
                    {
                        break;
                    }

                    context.Log(ActionLogLevel.Information, "    - {0}...", app.Display);

                    context.CancelToken.WaitHandle.WaitOne(750);

                    try
                    {
                        // The pool is looked up by name first, so a missing pool is counted as not
                        // found instead of failing.
                        if (iisManager.ApplicationPools.Any(p => p.Name == app.Name))
                        {
                            ApplicationPool pool = iisManager.ApplicationPools[app.Name];
                            if (ServiceAccountType.Other == profile.AccountType)
                            {
                                pool.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;
                                pool.ProcessModel.UserName = profile.ToString();
                                pool.ProcessModel.Password = profile.Password;
                            }
                            else
                            {
                                pool.ProcessModel.IdentityType = ProcessModelIdentityType.NetworkService;
                            }

                            // Changes are committed per pool, so pools saved before a later
                            // failure keep their new identity.
                            iisManager.CommitChanges();

                            context.Log(ActionLogLevel.Information, "OK\n");

                            result.IncrementSuccess();
                        }
                        else
                        {
                            context.Log(ActionLogLevel.Error, "NotFound\n");
                            result.IncrementNotFound();
                        }
                    }
                    catch (Exception ex)
                    {
                        context.Log(ActionLogLevel.Information, "\n");
                        context.Log(ActionLogLevel.Error, ex.Message);
                        context.Log(ActionLogLevel.Error, "\n");
                        result.AddError(ex.Message);
                    }
                }
            }

            // The summary reflects only the pools reached before a cancellation.
            if (context.CancelToken.IsCancellationRequested)
            {
                ActionCanceled(context, result);
            }
            else
            {
                context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
                    result.SuccessCount, result.NotFoundCount, result.ErrorCount);
            }

            context.Result.Aggregate(result);
        }

        /// <summary>
        /// Sets or clears the default account of the task manager COM component. It does so only
        /// when that component's service is configured and marked installed.
        /// </summary>
        private void SetTasksDefaultProfile(ServiceProfile profile, IActionContext context)
        {
            context.Log(ActionLogLevel.Highlight, "Changing Task Manager Default Profile...");

            if (context.CancelToken.IsCancellationRequested)
            {
                ActionCanceled(context, context.Result);
                return;
            }

            context.CancelToken.WaitHandle.WaitOne(750);

            if (IsServiceInstalled("D7TaskManager"))
            {
                try
                {
                    // The component is created from its CLSID and cast to the interop interface.
                    Type type = Type.GetTypeFromCLSID(new Guid("F852D273-6938-48FD-ACE7-775BA220B666"));
                    D7TaskManagerX manager = (D7TaskManagerX)Activator.CreateInstance(type);

                    if (ServiceAccountType.Other == profile.AccountType)
                    {
                        manager.SetAccountInformation(profile.ToString(), profile.Password);
                    }
                    else
                    {
                        // Built-in accounts pass an empty name and password.
                        manager.SetAccountInformation("", "");
                    }

                    context.Log(ActionLogLevel.Highlight, "OK\n\n");

                    context.Result.IncrementSuccess();
                }
                catch (Exception ex)
                {
                    context.Log(ActionLogLevel.Information, "\n");
                    context.Log(ActionLogLevel.Error, ex.Message);
                    context.Log(ActionLogLevel.Error, "\n\n");
                    context.Result.AddError(ex.Message);
                }
            }
            else
            {
                // A missing task manager counts as not found in the overall result, not as an
                // error.
                context.Log(ActionLogLevel.Warning, "\nTask Manager not found. Skipping step.\n\n");
                context.Result.IncrementNotFound();
            }
        }

        /// <summary>
        /// Polls a service until it reaches the wanted status, the timeout elapses or cancellation
        /// is requested, printing at most ten progress dots. With 120000 ms and a 500 ms poll, a
        /// dot appears every 24 polls, at 12000, 24000 ms and so on. Elapsed time is counted per
        /// poll, not measured. Once the status matches, no wait occurs, so the remaining polls
        /// finish at once and print their dots.
        /// </summary>
        private bool ServiceWaitForStatus(ServiceController service, ServiceControllerStatus status, int milliseconds, IActionContext context)
        {
            int awaited = 0;
            int step = milliseconds / 10;
            while (awaited < milliseconds && !context.CancelToken.IsCancellationRequested)
            {
                if (service.Status != status)
                {
                    context.CancelToken.WaitHandle.WaitOne(_waitingStep);
                    // Refresh is needed because ServiceController caches Status.
                    service.Refresh();
                }

                awaited += _waitingStep;
                if (awaited >= step)
                {
                    context.Log(ActionLogLevel.Information, ".");
                    step += milliseconds / 10;
                }
            }

            // The final status decides the result, so a status reached on the last poll still
            // counts.
            return service.Status == status;
        }

        /// <summary>
        /// Stops every configured service still marked installed, waiting up to two minutes for
        /// each. RestartOnly services are included.
        /// </summary>
        private void StopServices(IActionContext context)
        {
            context.Log(ActionLogLevel.Highlight, "Stopping services:\n");
            var result = new ActionResult();

            // Negating StartOrder sorts in descending order: orders 1, 2, 3 are stopped as 3, 2,
            // 1, the reverse of StartServices.
            foreach (ServiceElement service in _services
                .OrderBy(a => -a.StartOrder))
            {
                if (context.CancelToken.IsCancellationRequested)
                {
                    break;
                }

                if (service.Installed)
                {
                    context.Log(ActionLogLevel.Information, "    - {0}", service.Display);

                    try
                    {
                        using (ServiceController controller = new ServiceController(service.Name))
                        {
                            // A failed Stop raises an exception whose inner Win32Exception carries
                            // the native error code used below.
                            controller.Stop();

                            if (!ServiceWaitForStatus(controller, ServiceControllerStatus.Stopped, 120 * 1000, context))
                            {
                                context.Log(ActionLogLevel.Information, "\n");
                                // A wait ended by cancellation leaves the loop without an error
                                // entry; the cancellation is recorded after the loop.
                                if (context.CancelToken.IsCancellationRequested)
                                {
                                    break;
                                }
                                string text = "The service did not respond to the request in a timely fashion.";
                                context.Log(ActionLogLevel.Error, text);
                                context.Log(ActionLogLevel.Error, "\n");
                                result.AddError(text);
                            }
                            else
                            {
                                context.Log(ActionLogLevel.Information, "OK\n");

                                result.IncrementSuccess();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        int code = -1;
                        Win32Exception win32 = ex.InnerException as Win32Exception;
                        if (win32 != null)
                        {
                            code = win32.NativeErrorCode;
                        }
                        // Native code 1060 means the service does not exist, so it is counted as
                        // not found and marked not installed. Code 1062 means it was not running
                        // and counts as success. Anything else is an error. The ten dots stand in
                        // for the progress dots of a normal wait.
                        switch (code)
                        {
                            case 1060: context.Log(ActionLogLevel.Information, "..........");
                                context.Log(ActionLogLevel.Error, "NotFound\n");
                                service.Installed = false;
                                result.IncrementNotFound();
                                break;
                            case 1062: context.Log(ActionLogLevel.Information, "..........NotStarted\n");
                                result.IncrementSuccess();
                                break;
                            default: context.Log(ActionLogLevel.Information, "\n");
                                context.Log(ActionLogLevel.Error, ex.Message);
                                context.Log(ActionLogLevel.Error, "\n");
                                result.AddError(ex.Message);
                                break;
                        }
                    }
                }
            }

            if (context.CancelToken.IsCancellationRequested)
            {
                ActionCanceled(context, result);
            }
            else
            {
                context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
                    result.SuccessCount, result.NotFoundCount, result.ErrorCount);
            }

            context.Result.Aggregate(result);
        }

        /// <summary>
        /// Starts every configured service still marked installed, in ascending StartOrder, so
        /// services earlier in the order are running before later ones start.
        /// </summary>
        private void StartServices(IActionContext context)
        {
            context.Log(ActionLogLevel.Highlight, "Starting services:\n");
            var result = new ActionResult();

            foreach (ServiceElement service in _services
                .OrderBy(a => a.StartOrder))
            {
                if (context.CancelToken.IsCancellationRequested)
                {
                    break;
                }

                if (service.Installed)
                {
                    context.Log(ActionLogLevel.Information, "    - {0}", service.Display);

                    try
                    {
                        using (ServiceController controller = new ServiceController(service.Name))
                        {
                            controller.Start();

                            if (!ServiceWaitForStatus(controller, ServiceControllerStatus.Running, 120 * 1000, context))
                            {
                                context.Log(ActionLogLevel.Information, "\n");
                                if (context.CancelToken.IsCancellationRequested)
                                {
                                    break;
                                }
                                string text = "The service did not respond to the request in a timely fashion.";
                                context.Log(ActionLogLevel.Error, text);
                                context.Log(ActionLogLevel.Error, "\n");
                                result.AddError(text);
                            }
                            else
                            {
                                context.Log(ActionLogLevel.Information, "OK\n");

                                result.IncrementSuccess();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // When a Win32Exception is present, its message replaces the outer one,
                        // since it describes the native failure.
                        int code = -1;
                        string text = ex.Message;
                        Win32Exception win32 = ex.InnerException as Win32Exception;
                        if (win32 != null)
                        {
                            code = win32.NativeErrorCode;
                            text = win32.Message;
                        }

                        // Code 1056 means the service was already running and counts as success.
                        // Code 1060 means it does not exist, so it is marked not installed.
                        switch (code)
                        {
                            case 1056:
                                context.Log(ActionLogLevel.Information, "..........");
                                context.Log(ActionLogLevel.Information, "AlreadyRunning\n");
                                result.IncrementSuccess();
                                break;
                            case 1060:
                                context.Log(ActionLogLevel.Information, "..........");
                                context.Log(ActionLogLevel.Error, "NotFound\n");
                                service.Installed = false;
                                result.IncrementNotFound();
                                break;
                            default:
                                context.Log(ActionLogLevel.Information, "\n");
                                context.Log(ActionLogLevel.Error, text);
                                context.Log(ActionLogLevel.Error, "\n");
                                result.AddError(text);
                                break;
                        }
                    }
                }
            }

            if (context.CancelToken.IsCancellationRequested)
            {
                ActionCanceled(context, result);
            }
            else
            {
                context.Log(ActionLogLevel.Highlight, "Result: {0} suceeded, {1} not found, {2} failed\n\n",
                    result.SuccessCount, result.NotFoundCount, result.ErrorCount);
            }

            // These counts complete the overall result that ConfigureServices checks for errors.
            context.Result.Aggregate(result);
        }
	}
}
