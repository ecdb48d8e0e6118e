using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Secure.UserManagement;

namespace ZalviRo.RENRINO.Vem.Client
{
    /// <summary>
    /// <para>Represents the context of a VEM export which needs to be initialized with an export
    /// subscription, project, and item.</para>
    /// <para>Initialize the class with PrepareNewExport() then call ExportToOutput() to export the
    /// project to the desired output format. ExportTimeInSeconds is set upon calling ExportToOutput().</para>
    /// <para>Alternatively, there is a convenient method ExportToOutput() which goes through preparation and output export
    /// in one operation.</para>
    /// <para>The class supports securing the output using a parameter value provider. The first time
    /// PrepareNewExport() is called, the ParameterNames property is populated, which allows the caller
    /// to retrieve the names of the available parameters for the item.</para>
    /// <para>The caller may then implement the ParameterValueProvider callback interface to supply the
    /// required value for each named parameter. </para>
    /// <para>Upon calling ExportToOutput() the parameter value provider is called to get the value of
    /// each each named parameter and the value is set on the parameter passed to VEM allowing 
    /// the exported project output to be secured.</para>
    /// <para>If WindowsIdentity is set then all calls that use COM will be impersonated with that user identity.</para>
    /// </summary>
    public class VemExportData : IDisposable
    {
        /// <summary>
        /// When set, COM calls that read parameters and export are impersonated, and the connection
        /// info carries this process and thread ID.
        /// </summary>
        public WindowsIdentity WindowsIdentity { get; set; }
        public string SubscriberId { get; private set; }
        public int? ExportId { get; private set; }
        public int ExportTimeInSeconds { get; set; }

        private string _projectPath;
        private PROJECTLib.d7projectItemType _itemType;
        private string _itemName;

        private string _pagePath;
        public string PagePath 
        {
            get
            {
                return _pagePath;
            }
            set
            {
                _pagePath = value;
            }
        }

        public IList<string> ParameterNames { get; private set; }
        public IParameterValueProvider ParameterValueProvider { get; set; }

        public VemExportData(WindowsIdentity wi)
        {
            WindowsIdentity = wi;
        }

        /// <summary>
        /// Prepares the new export.
        /// </summary>
        /// <param name="projectPath">The project path.</param>
        /// <param name="itemType">Type of the item.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <returns>The export item ID which can be later used in the Enter() method.</returns>
        public int PrepareNewExport(string user, string projectPath, PROJECTLib.d7projectItemType itemType, string itemName)
        {
            // Ends and deletes any earlier export and subscription first, so an instance holds at
            // most one export at a time.
            Cleanup();

            _projectPath = projectPath;
            _itemType = itemType;
            _itemName = itemName;

            try
            {
                using (var office = new VemOffice())
                {
                    // The subscription ID is stored before the export is prepared, so Cleanup can
                    // drop the subscription even if a later step throws.
                    SubscriberId = office.Subscribe();

                    using (var vemExportManager = office.GetExportManager(SubscriberId))
                    {
                        try
                        {
                            ExportId = vemExportManager.PrepareNewExport(projectPath, (int)itemType, itemName);
                        }
                        catch (Exception ex)
                        {
                            // ThrowExportToOutputFailed always throws, so the following rethrow
                            // never runs; the outer handler passes the wrapped exception on
                            // unchanged.
                            ThrowExportToOutputFailed(ex, projectPath, itemType, itemName, "<unknown in PrepareNewExport()");
                            throw;
                        }

                        using (var vemExportItem = vemExportManager.GetExportItem(ExportId.Value))
                        {
                            var cookie = GenerateCookie(office, user);
                            D7COOKIXLib.ID7Cookie tmp = cookie;
                            // The cookie is attached to the export item here, once; ExportToOutput
                            // builds a fresh cookie only for the connection info.
                            vemExportItem.AddObject("__d7cookie", tmp);
                            var vemGetDatabaseConnectionInfos = GenerateVEMGetDatabaseConnectionInfos(office, cookie);

                            using (var impersonatedUser = Impersonate(WindowsIdentity))
                            {
                                // Listed with ToList while impersonation is active, since the
                                // enumeration is lazy.
                                var parameters = vemExportItem.GetParametersAsEnumerable(vemGetDatabaseConnectionInfos).ToList();
                                // Replaced on every call, so the names always match the item of
                                // the latest preparation.
                                ParameterNames = new List<string>();
                                foreach (dynamic parameter in parameters)
                                {
                                    string parameterName = parameter.Name;
                                    ParameterNames.Add(parameterName);
                                }

                                return ExportId.Value;

                            }
                        }

                    }
                }
            }
            catch (VemExportHlpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ThrowExportToOutputFailed(ex, projectPath, itemType, itemName, "<unknown in PrepareNewExport()");
                throw;
            }
        }

        /// <summary>
        /// “Exports” (outputs) the project from VEM.
        /// Uses the export item referenced by ExportId and the project and item correspondint to ExportId.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="outputFormatName">Name of the output format.</param>
        /// <param name="preferredExportFolder">The preferred export folder.</param>
        /// <returns></returns>
        public string ExportToOutput(string user, string outputFormatName, string preferredExportFolder)
        {
            ExportTimeInSeconds = 0;

            // Both IDs are set only by a successful PrepareNewExport and cleared by Cleanup.
            if (ExportId == null || SubscriberId == null)
            {
                throw new Exception("PrepareNewExport was not called.");
            }
            DateTime start = DateTime.Now;
            try
            {
                using (var office = new VemOffice())
                {
                    using (var vemExportManager = office.GetExportManager(SubscriberId))
                    {
                        using (var vemExportItem = vemExportManager.GetExportItem(ExportId.Value))
                        {
                            var cookie = GenerateCookie(office, user);
                            var vemGetDatabaseConnectionInfos = GenerateVEMGetDatabaseConnectionInfos(office, cookie);
                            using (var impersonatedUser = Impersonate(WindowsIdentity))
                            {
                                var parameters = vemExportItem.GetParametersAsEnumerable(vemGetDatabaseConnectionInfos).ToList();
                                foreach (dynamic parameter in parameters)
                                {
                                    string parameterName = parameter.Name;
                                    // Without a provider every value stays null, so the item
                                    // exports with its own parameter values.
                                    string parameterValue = this.ParameterValueProvider != null ? this.ParameterValueProvider.GetValue(parameterName) : null;
                                    // Blank or whitespace values are skipped, so a provider can
                                    // leave a parameter at its current value by returning empty.
                                    if (!String.IsNullOrWhiteSpace(parameterValue))
                                    {
                                        parameter.Value = parameterValue;
                                    }
                                }
                                vemExportItem.ExportOutputFormat(vemGetDatabaseConnectionInfos, outputFormatName, "", "DROP", "", preferredExportFolder, 0);
                                // Page index 1 is the path taken as the export result.
                                PagePath = vemExportItem.GetPagePath(1);
                                return PagePath;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ThrowExportToOutputFailed(ex, _projectPath, _itemType, _itemName, outputFormatName);
                throw;
            }
            finally
            {
                // Runs on success and failure alike; whole seconds are kept, so 2.9 seconds
                // becomes 2.
                TimeSpan duration = DateTime.Now - start;
                ExportTimeInSeconds = (int)duration.TotalSeconds;
            }
        }

        /// <summary>
        /// Prepares the new export and then “exports” (outputs) the project from VEM.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="projectPath">Client path used to find project in VEM. Path to the VEM project, as it is seen by the web server</param>
        /// <param name="itemType">Export Type (report or data file)</param>
        /// <param name="itemName">Export name</param>
        /// <param name="outputFormatName">Name of the output format.</param>
        /// <param name="preferredExportFolder">The preferred export folder.</param>
        /// <returns></returns>
        public string ExportToOutput(string user, string projectPath, PROJECTLib.d7projectItemType itemType, string itemName, string outputFormatName, string preferredExportFolder)
        {
            // PrepareNewExport also calls Cleanup; the second call finds nothing left to release.
            Cleanup();
            PrepareNewExport(user, projectPath, itemType, itemName);
            return ExportToOutput(user, outputFormatName, preferredExportFolder);
        }

        public void Cleanup()
        {
            EndExport();
            Unsubscribe();
        }

        /// <summary>
        /// EndExport runs before Delete while the item is still entered; both IDs must be present,
        /// otherwise nothing happens.
        /// </summary>
        public void EndExport()
        {
            if (ExportId != null && SubscriberId != null)
            {
                using (var office = new VemOffice())
                {
                    using (var vemExportManager = office.GetExportManager(SubscriberId))
                    {
                        using (var vemExportItem = vemExportManager.GetExportItem(ExportId.Value))
                        {
                            vemExportItem.EndExport();
                            vemExportManager.Delete(ExportId.Value);
                        }
                    }
                }
                // Cleared only after the COM calls succeed, so a failed end leaves ExportId set
                // and a later Cleanup tries again.
                ExportId = null;
                PagePath = null;
            }
        }

        /// <summary>
        /// Runs after EndExport in Cleanup, because ending the export needs the subscription to
        /// reach the export manager.
        /// </summary>
        public void Unsubscribe()
        {
            if (SubscriberId != null)
            {
                using (var office = new VemOffice())
                {
                    office.Delete(SubscriberId);
                }
                SubscriberId = null;
            }
        }

        /// <summary>
        /// Always throws; it never returns. All failures, including those from the output step,
        /// carry the PrepareNewExportError code.
        /// </summary>
        private void ThrowExportToOutputFailed(System.Exception ex, string projectPath, PROJECTLib.d7projectItemType itemType, string itemName, string outputFormatName)
        {
            string exceptionMessage = "IVEMExportItem.ExportOutputFormat failed for project [" + projectPath + "], Item [" + itemName + "] of type [" + itemType.ToString() + "], output format: [" + outputFormatName + "].";
            if (ex != null && ex.Message != null)
            {
                exceptionMessage += " " + ex.Message;
            }
            throw new VemExportHlpException(exceptionMessage, ex, VemExportHlpExceptionEnum.PrepareNewExportError);
        }

        private D7COOKIXLib.ID7Cookie GenerateCookie(IVemOffice office, string user)
        {
            // The cast with "as" yields null if the created object lacks the cookie interface, and
            // the next call then fails.
            var d7Cookie = office.CreateObject("D7CookieX.D7CookieX.1") as D7COOKIXLib.ID7Cookie;

            var extCreds = new UserAndAuthenticationMode
            {
                AuthenticationMode = UserAndAuthenticationMode.AuthMode.Dot2Percent,
                User = user
            };
            var extCredsStr = extCreds.ToString();

            d7Cookie.SetStringAt("USER", user);
            d7Cookie.SetStringAt("EXTUSER", extCredsStr);
            // The mode is set to Dot2Percent just above, so this branch only runs if that
            // assignment changes.
            if (extCreds.AuthenticationMode == UserAndAuthenticationMode.AuthMode.Ntlm)
            {
                d7Cookie.SetStringAt("NtAuthenticated", "1");
            }

            return d7Cookie;
        }

        private D7VEMLib.VEMGetDatabaseConnectionInfos GenerateVEMGetDatabaseConnectionInfos(IVemOffice office, D7COOKIXLib.ID7Cookie cookie, object extra = null)
        {
            int clientProcessId;
            int clientThreadId;
            // The process and thread IDs are passed only when impersonating; zero for both means
            // none.
            if (WindowsIdentity != null)
            {
                clientProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
                clientThreadId = System.AppDomain.GetCurrentThreadId();
            }
            else
            {
                clientProcessId = 0;
                clientThreadId = 0;
            }

            var vemGetDatabaseConnectionInfos = office.CreateObject("D7VEM.VEMGetDatabaseConnectionInfos.1") as D7VEMLib.VEMGetDatabaseConnectionInfos;
            var vemGetDatabaseConnectionInfosImp = vemGetDatabaseConnectionInfos as D7VEMLib.IVEMGetDatabaseConnectionImpersonationInfos;
            if (vemGetDatabaseConnectionInfosImp == null)
            {
                throw new Exception("IVEMGetDatabaseConnectionImpersonationInfos is not available (COM registration issue?)");
            }
            vemGetDatabaseConnectionInfosImp.ClientProcessID = clientProcessId;
            vemGetDatabaseConnectionInfosImp.ClientThreadID = clientThreadId;
            vemGetDatabaseConnectionInfosImp.extra = extra;
            vemGetDatabaseConnectionInfos.UserID = "";
            vemGetDatabaseConnectionInfos.Password = "";
            vemGetDatabaseConnectionInfos.ExternallyAuthenticatedString = "";
            // The external credentials string from the cookie is what the engine receives; the
            // user ID and password stay empty.
            vemGetDatabaseConnectionInfos.ExternallyAuthenticatedString = cookie.GetStringAt("EXTUSER");
            return vemGetDatabaseConnectionInfos;
        }

        private static IImpersonatedUser Impersonate(WindowsIdentity wi)
        {
            // Returns null without an identity; a using block accepts null and skips disposal.
            return wi != null ? new ImpersonateUser().Impersonate(wi) : null;
        }

        /// <summary>
        /// Disposing ends the export and drops the subscription; the identity is not disposed, as
        /// the caller still owns it.
        /// </summary>
        public virtual void Dispose()
        {
            if (!disposed)
            {
                Cleanup();
                disposed = true;
            }
        }

        private bool disposed;
    }
}
