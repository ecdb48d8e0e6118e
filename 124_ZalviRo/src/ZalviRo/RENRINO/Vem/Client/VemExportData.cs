using ZalviRo.Core.Security.Principal;
using ZalviRo.Secure.UserManagement;
using D7COOKIXLib;
using D7VEMLib;
using PROJECTLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace ZalviRo.RENRINO.Vem.Client
{
    /// <summary>
    /// Wrapper for the D7VEM calls: 
    /// by passing the necessary data (course project path, item type and name, output format), 
    /// it generates the artifacts (PDF, XML, etc.)
    /// </summary>
    public class VemExportData : IDisposable
    {
        /// <summary>
        /// The windows identity of the user
        /// that allows the impersonation to take place
        /// </summary>
        public WindowsIdentity WindowsIdentity { get; set; }
        /// <summary>
        /// SubscriberId and ExportId together mark a prepared export. Step 2 and EndExport need
        /// both to re-enter the same item.
        /// </summary>
        public string SubscriberId { get; private set; }
        public int? ExportId { get; private set; }
        /// <summary>
        /// Wall-clock seconds of the last ExportToOutput(user, format, folder) call. It is reset to
        /// 0 at the start and recorded even when the export fails.
        /// </summary>
        public int ExportTimeInSeconds { get; set; }

        private string _projectPath;
        private d7projectItemType _itemType;
        private string _itemName;
        private string _pagePath;

        /// <summary>
        /// Called after the export, contains the path to the artifact created
        /// (e.g. PDF)
        /// </summary>
        public string PagePath
        {
            get { return _pagePath; }
            set { _pagePath = value; }
        }

        /// <summary>
        /// Names of the parameters of the export item (Ex: "Topic", "id")
        /// </summary>
        public IList<string> ParameterNames { get; private set; }

        /// <summary>
        /// Used to get values for parameters. The parameters will be only set
        /// if the provider supplies a value. Otherwise, the default value 
        /// of the parameter prevails.
        /// </summary>
        public IParameterValueProvider ParameterValueProvider { get; set; }

        public VemExportData(WindowsIdentity wi)
        {
            this.WindowsIdentity = wi;
        }

        //step 1:
        public int PrepareNewExport(string user, string projectPath, d7projectItemType itemType, string itemName)
        {
            // Ends any earlier export and removes its subscription first, so one instance holds at
            // most one export.
            Cleanup();
            _projectPath = projectPath;
            _itemType = itemType;
            _itemName = itemName;
            try
            {
                using (VemOffice office = new VemOffice())
                {
                    // A new subscription for each preparation. Its id is what later calls use to
                    // reach the same export manager.
                    SubscriberId = office.Subscribe();
                    using (IVemExportManager manager = office.GetExportManager(SubscriberId))
                    {
                        try
                        {
                            // If this throws, SubscriberId is already set while ExportId stays
                            // null, so a later Cleanup only unsubscribes.
                            ExportId = manager.PrepareNewExport(projectPath, (int)itemType, itemName);
                        }
                        catch (Exception ex)
                        {
                            ThrowExportToOutputFailed(ex, projectPath, itemType, itemName, "<unknown in PrepareNewExport()");
                            throw; //this should not happen
                        }
                        using (IVemExportItem exportItem = manager.GetExportItem(ExportId.Value))
                        {
                            ID7Cookie cookie = GenerateCookie(office, user);
                            // The cookie is attached to the item only here in step 1. Step 2
                            // builds a fresh cookie just for the connection info.
                            exportItem.AddObject("__d7cookie", cookie);
                            VEMGetDatabaseConnectionInfos info = GenerateVEMGetDatabaseConnectionInfos(office, cookie);
                            using (Impersonate(this.WindowsIdentity))
                            {
                                // ToList forces the lazy parameter enumeration to run while
                                // impersonation is active. Each name is read through dynamic
                                // because the COM parameter objects have no static type.
                                ParameterNames = exportItem.GetParametersAsEnumerable(info).ToList().Select(param => (string)((dynamic)param).Name).ToList();
                                return ExportId.Value; //must be here, otherwise the impersonation gets lost.
                            }
                        }
                    }
                }

            }
            catch (VemExportHlpException)
            {
                throw; //this has already been reported, just pass on.
            }
            catch (Exception ex)
            {
                //this should not happen, but we cannot throw the exception within the catch clause (this.Dispose would fail)
                ThrowExportToOutputFailed(ex, projectPath, itemType, itemName, "<unknown in PrepareNewExport()");
                // The call above always throws a VemExportHlpException that wraps ex, so this
                // rethrow is not reached.
                throw;
            }
        }

        //step 2:
        public string ExportToOutput(string user, string outputFormatName, string preferredExportFolder)
        {
            ExportTimeInSeconds = 0;
            // Requires a successful PrepareNewExport on this instance. After Cleanup or Dispose
            // both ids are null and this throws.
            if (!this.ExportId.HasValue || this.SubscriberId == null)
            {
                throw new Exception("PrepareNewExport was not called.");
            }
            DateTime now = DateTime.Now;
            try
            {
                using (VemOffice office = new VemOffice())
                {
                    using (IVemExportManager manager = office.GetExportManager(SubscriberId))
                    {
                        using (IVemExportItem exportItem = manager.GetExportItem(this.ExportId.Value))
                        {
                            ID7Cookie cookie = GenerateCookie(office, user);
                            VEMGetDatabaseConnectionInfos info = GenerateVEMGetDatabaseConnectionInfos(office, cookie);
                            using (Impersonate(this.WindowsIdentity))
                            {
                                // All parameters are read before any value is set. Values are then
                                // written onto those same COM objects under impersonation.
                                foreach (dynamic param in exportItem.GetParametersAsEnumerable(info).ToList())
                                {
                                    string paramName = param.Name;
                                    // ParameterValueProvider must be non-null by now.
                                    // VemExportData's constructor never assigns it.
                                    string paramValue = this.ParameterValueProvider.GetValue(paramName);
                                    // Null, empty or whitespace values leave the parameter's own
                                    // default in place.
                                    if (!string.IsNullOrWhiteSpace(paramValue))
                                    {
                                        param.Value = paramValue;
                                    }
                                }
                                // Only the output format and folder vary per call. The other
                                // arguments are fixed.
                                exportItem.ExportOutputFormat(info, outputFormatName, "", "DROP", "", preferredExportFolder, 0);
                                // The artifact path is read from page index 1. It stays available
                                // in PagePath until EndExport clears it.
                                PagePath = exportItem.GetPagePath(1);
                                return PagePath;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //if there was an error invoke callback to report it and then rethrow
                this.ThrowExportToOutputFailed(ex, _projectPath, _itemType, _itemName, outputFormatName);
                throw;
            }
            finally
            {
                // The cast truncates, so an export of 2.9 s is stored as 2.
                this.ExportTimeInSeconds = (int)(DateTime.Now - now).TotalSeconds;
            }
        }

        /// <summary>
        /// Convenience method.
        /// </summary>
        public string ExportToOutput(string user, string projectPath, d7projectItemType itemType, string itemName, string outputFormatName, string preferredExportFolder)
        {
            this.Cleanup();
            this.PrepareNewExport(user, projectPath, itemType, itemName);
            return ExportToOutput(user, outputFormatName, preferredExportFolder);
        }

        /// <summary>
        /// EndExport must run first. It needs SubscriberId, and Unsubscribe clears it, which would
        /// make EndExport skip the export.
        /// </summary>
        public void Cleanup()
        {
            this.EndExport();
            this.Unsubscribe();
        }

        /// <summary>
        /// Does nothing unless both ids are set. Afterwards PagePath is null.
        /// </summary>
        public void EndExport()
        {
            if (this.ExportId != null && this.SubscriberId != null)
            {
                using (VemOffice office = new VemOffice())
                {
                    using (IVemExportManager manager = office.GetExportManager(SubscriberId))
                    {
                        using (IVemExportItem exportItem = manager.GetExportItem(ExportId.Value))
                        {
                            exportItem.EndExport();
                            // The item is ended before its id is deleted from the manager.
                            manager.Delete(ExportId.Value);
                        }
                    }
                }
                // These are cleared only after the COM calls succeed. If one of them throws,
                // ExportId stays set and Cleanup stops before Unsubscribe.
                ExportId = null;
                this.PagePath = null;
            }
        }
        public void Unsubscribe()
        {
            if (SubscriberId != null)
            {
                using (VemOffice office = new VemOffice())
                {
                    office.Delete(SubscriberId);
                }
                SubscriberId = null;
            }
        }

        /// <summary>
        /// Always throws, with type PrepareNewExportError, whichever step failed. The inner message
        /// is appended when present.
        /// </summary>
        private void ThrowExportToOutputFailed(Exception ex, string projectPath, d7projectItemType itemType, string itemName, string outputFormatName)
        {
            string msg = "IVEMExportItem.ExportOutputFormat failed for project [" + projectPath + "], Item [" + itemName + "] of type [" + itemType.ToString() + "], output format: [" + outputFormatName + "].";
            if (ex != null && ex.Message != null)
            {
                msg += " " + ex.Message;
            }
            throw new VemExportHlpException(msg, ex, VemExportHlpExceptionEnum.PrepareNewExportError);
        }

        private ID7Cookie GenerateCookie(IVemOffice office, string user)
        {
            ID7Cookie cookie = office.CreateObject("D7CookieX.D7CookieX.1") as ID7Cookie;
            //EXTUSER holds the user together with its authentication mode.
            //NtAuthenticated is only set for windows authenticated users.
            UserAndAuthenticationMode userAndMode = new UserAndAuthenticationMode() { AuthenticationMode = this.WindowsIdentity != null ? UserAndAuthenticationMode.AuthMode.NT : UserAndAuthenticationMode.AuthMode.External, User = user };
            string extUser = userAndMode.ToString();
            cookie.SetStringAt("USER", user);
            cookie.SetStringAt("EXTUSER", extUser);
            if (userAndMode.AuthenticationMode == UserAndAuthenticationMode.AuthMode.NT)
            {
                cookie.SetStringAt("NtAuthenticated", "1");
            }
            return cookie;
        }

        /// <summary>
        /// Generates the VEM data structure as it is applicable for the current ASP.NET application
        /// </summary>
        /// <param name="extra">User defined object, can be used as an extra parameter in custom data providers.</param>
        private VEMGetDatabaseConnectionInfos GenerateVEMGetDatabaseConnectionInfos(IVemOffice office, ID7Cookie cookie, object extra = null)
        {
            int pid, tid;
            // Process and thread ids are passed only when impersonating, otherwise both are 0.
            // AppDomain.GetCurrentThreadId returns the native thread id, not the managed one.
            if (WindowsIdentity != null)
            {
                pid = System.Diagnostics.Process.GetCurrentProcess().Id;
                tid = AppDomain.GetCurrentThreadId();
            }
            else
            {
                pid = 0; tid = 0;
            }

            VEMGetDatabaseConnectionInfos info = office.CreateObject("D7VEM.VEMGetDatabaseConnectionInfos.1") as VEMGetDatabaseConnectionInfos;
            IVEMGetDatabaseConnectionImpersonationInfos impInfo = info as IVEMGetDatabaseConnectionImpersonationInfos;
            // Also catches CreateObject returning null, because the as-cast of null yields null.
            if (impInfo == null)
            {
                throw new Exception("IVEMGetDatabaseConnectionImpersonationInfos is not available (COM registration issue?)");
            }
            //pass the impersonation info to VEM
            impInfo.ClientProcessID = pid;
            impInfo.ClientThreadID = tid;

            //add extra information that is used by custom data plugins
            impInfo.extra = extra;

            info.UserID = ""; //don't specify DB credentials! (they are env variables)
            info.Password = "";
            info.ExternallyAuthenticatedString = "";
            info.ExternallyAuthenticatedString = cookie.GetStringAt("EXTUSER");
            return info;
        }

        /// <summary>
        /// Returns null when there is no identity. A using block over null just skips disposal, so
        /// the code then runs under the process identity. Impersonation lasts until the returned
        /// object is disposed.
        /// </summary>
        private static ZalviRo.Core.Security.Principal.IImpersonatedUser Impersonate(WindowsIdentity wi)
        {
            IImpersonatedUser impersonatedUser = null;
            if (wi != null)
            {
                impersonatedUser = new ImpersonateUser().Impersonate(wi);
            }
            return impersonatedUser;
        }

        #region IDisposable Members

        private bool disposed;

        /// <summary>
        /// This class has no finalizer. Unless this runs, directly or through VemExportHlp, nothing
        /// here ends the export or the subscription.
        /// </summary>
        public virtual void Dispose()
        {
            if (!disposed)
            {
                Cleanup();
                disposed = true;
            }
        }

        #endregion
    }
}
