/*
 * Wraps one COM project object opened from a file. It grants access on the client process and
 * thread before login, and it records the file's last write time so queries can tell when the
 * loaded project is stale. The constructor gets the project from a short-lived factory object,
 * passes it the client process and thread ids, logs in with empty credentials and then opens the
 * file. Open records the modification time that WasModifiedSinceLoaded later compares against.
 * Most members forward straight to the COM object, and Dispose releases it and forces a full
 * collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using ZalviRo.Core.Cpp.Security;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Core.Win32;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects
{
    internal class Project : IProject
    {
        private d7vnrtEXLib.IZalviRoProject _project;
        private bool                    _disposed;

        public Project(string projectPath, uint clientProcessID, uint clientThreadID, bool disableAutomaticImpersonationAccordingToCurrentUser)
        {
            // The factory is released in the finally block on success and on failure; the project
            // obtained from it is kept in _project.
            var vnrt = new d7vnrtEXLib.CnDvnrtEXO();

            try
            {
                // The identity, process id and thread id are only written to the debugger output.
                string me = WindowsIdentity.GetCurrent().Name;
                int    currentProcessId = Process.GetCurrentProcess().Id;
                string currentThreadId = AppDomain.GetCurrentThreadId().ToString();

                Kernel.OutputDebugString("Project(): ME=" + me + ", pid=" + currentProcessId.ToString() + ", tid=" + currentThreadId.ToString());

                _project = vnrt.GetProject();

                // when no process and thread ids were provided and automatic impersonation is not disabled,
                // the current process and thread are used for a real user.
                if (!disableAutomaticImpersonationAccordingToCurrentUser &&  clientProcessID == 0 && clientThreadID == 0 && Helper.IsRealUser(null))
                {
                    // Example: automatic impersonation is enabled, both ids are zero and the user
                    // is real, so the ids become this process and the calling thread, and the
                    // grant below targets them.
                    clientProcessID = (uint) Process.GetCurrentProcess().Id;
                    clientThreadID  = (uint) AppDomain.GetCurrentThreadId();
                }

                // Both ids must be nonzero for the grant. If only one is set, no access is
                // granted, yet both ids are still handed to the project below.
                if (clientProcessID != 0 && clientThreadID != 0)
                {
                    try
                    {
                        // Access on the client's process and thread is granted to the current identity's SID.
                        SecurityHelper.GrantAccessOnProcessAndThreadToSID(WindowsIdentity.GetCurrent().User.Value, (int) clientProcessID, (int) clientThreadID);
                    }
                    catch (Exception)
                    {
                        //if we cannot grant access (i.e.  there are missing privileges), we can hope that we are impersonating
                        //in this case connection to DB will work anyway.
                        //if connection is not working we will get exception from SetLogin, some lines later.
                        if (!SecurityHelper.IsCurrentThreadImpersonated())
                        {
                            // The exception is rethrown only when the thread is not impersonating;
                            // otherwise the failure is swallowed and login goes ahead.
                            throw;
                        }
                    }
                }

                // The ids are passed even when both are zero.
                _project.GetSetOption(d7vnrtEXLib.tagZalviRoProjectGetSetOptions.SetClientProcessAndThreadIDs, clientProcessID, clientThreadID);
                // The alias, user and password are all empty here; ProjectProvider later applies
                // named logins for secured aliases through SetLoginEx.
                SetLogin(string.Empty, string.Empty, string.Empty);
                Open(projectPath);
            }
            catch (Exception e)
            {
                Kernel.OutputDebugString(ZalviRo.Core.ExceptionBase.GetMessage(true, e, 5, true));
                // On any failure the partly built project is released and cleared before the
                // original exception is rethrown.
                if (_project != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(_project)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_project);
                    _project = null;
                }

                throw;
            }
            finally
            {
                if (System.Runtime.InteropServices.Marshal.IsComObject(vnrt)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(vnrt);
            }
        }

        internal static DateTime GetProjectModificationTimeUTC(string projectPath)
        {
            return File.GetLastWriteTimeUtc(projectPath);
        }

        /// <summary>
        /// A missing file counts as changed; otherwise only a strictly later write time does.
        /// Example: known 10:00 and current 10:00 gives false; current 10:05 gives true.
        /// </summary>
        internal static bool ProjectHasChanged(string projectPath, DateTime lastKnownModificationTimeUTC)
        {
            if (!File.Exists(projectPath))
                return true;
            else
            {
                DateTime currentModificationTimeUTC = GetProjectModificationTimeUTC(projectPath);

                return (currentModificationTimeUTC > lastKnownModificationTimeUTC);
            }
        }

        public DateTime LastModificationTimeUTC { get; private set; }

        public bool WasModifiedSinceLoaded()
        {
            // After Dispose the project is null, so it always reads as modified; otherwise the
            // project's Name is passed as the file path.
            if (_project == null)
                return true;
            else
                return ProjectHasChanged(_project.Name, LastModificationTimeUTC);
        }

        public IQuery GetQuery(string queryName)
        {
            return new Query(this, queryName);
        }

        public void Close()
        {
            _project.Close();
        }

        public d7vnrtEXLib.ZalviRoCubeItemsXO Cubes => _project.Cubes;
        public void Export(object pProjectItem, object pExportInfos)
        {
            _project.Export(pProjectItem, pExportInfos);
        }

        public d7vnrtEXLib.ZalviRoExportHtmlInfosXO ExportHtmlInfos => _project.ExportHtmlInfos;

        public d7vnrtEXLib.ZalviRoExportOutputInfosXO ExportOutputInfos => _project.ExportOutputInfos;

        public d7vnrtEXLib.ZalviRoMetaDataXO GetMetaData()
        {
            return _project.GetMetaData();
        }

        public object GetSetOption(d7vnrtEXLib.tagZalviRoProjectGetSetOptions option, object infoData, object extra)
        {
            return _project.GetSetOption(option, infoData, extra);
        }

        public string Name => _project.Name;

        public string NameOut => _project.NameOut;

        public void Open(string pszFileName)
        {
            _project.Open(pszFileName);
            // This is recorded only after Open succeeds, and it is the baseline
            // WasModifiedSinceLoaded compares against.
            LastModificationTimeUTC = GetProjectModificationTimeUTC(pszFileName);
        }

        public void Open2(object Variant)
        {
            // Always throws; Open is the only member that loads a file.
            throw new NotImplementedException($"Open2() is not supported by {typeof(Project).FullName}");
        }

        public d7vnrtEXLib.ZalviRoParametersXO Parameters => _project.Parameters;

        public d7vnrtEXLib.ZalviRoPivotItemsXO Pivots => _project.Pivots;

        public d7vnrtEXLib.ZalviRoPrintInfosXO PrintInfos => _project.PrintInfos;

        public d7vnrtEXLib.ZalviRoQueryItemsXO Queries => _project.Queries;

        public d7vnrtEXLib.ZalviRoReportItemsXO Reports => _project.Reports;

        public string RunCommand(string pszAlias, string pszCommand)
        {
            return _project.RunCommand(pszAlias, pszCommand);
        }

        public void SaveAs(string FileName)
        {
            throw new NotImplementedException($"SaveAs() is not supported by {typeof(Project).FullName}");
        }

        public void SetLogin(string pszAlias, string pszUserId, string pszPswd)
        {
            _project.SetLogin(pszAlias, pszUserId, pszPswd);
        }

        public void SetLoginEx(string pszAlias, string pszUserId, string pszPswd, string pszNTUserId)
        {
            _project.SetLoginEx(pszAlias, pszUserId, pszPswd, pszNTUserId);
        }

        // ReSharper disable once IdentifierTypo, InconsistentNaming
        /// <inheritdoc />
        public void d7Print(object pProjectItem, d7vnrtEXLib.ZalviRoPrintInfosXO pPrintInfos)
        {
            _project.d7Print(pProjectItem, pPrintInfos);
        }

        public void Dispose()
        {
            // A second call does nothing.
            if (!_disposed)
            {
                _disposed = true;

                if (_project != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(_project)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_project);
                    _project = null;
                    // A forced, blocking full collection followed by a wait for finalizers
                    // finishes before Dispose returns, so unreachable COM wrappers are finalized
                    // now rather than later.
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, blocking: true);
                    GC.WaitForPendingFinalizers();
                }
            }
        }
    }
}
