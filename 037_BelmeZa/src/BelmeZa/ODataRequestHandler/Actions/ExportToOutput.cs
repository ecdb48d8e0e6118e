/*
 * Base class for actions that turn a project item into an output file through a VemExportHlp
 * helper, running under a stored Windows identity with parameters taken from the request. Prepare
 * may be called first; it disposes any earlier helper and starts a new export. Each ExportTo...
 * method then either reuses that helper, passing only the user, or creates a helper itself and
 * runs the whole export from the project path, item type and item name. Subclasses call
 * PerformExport as their common entry, and Dispose releases the helper once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using ZalviRo.Secure.ProdData;
using PROJECTLib;
using System.Web;
using ZalviRo.RENRINO.Vem.Client;
using System.Collections.Specialized;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public abstract partial class ExportToOutput : IDisposable
    {
        protected NameValueCollection _extraParameters;
        private bool _disposed;

        public WindowsIdentity WindowsIdentity { get; set; }

        public string NameSpace { get; private set; }

        public UserAndGroups UserAndGroups { get; private set; }

        public string ProjectPath { get; private set; }

        public d7projectItemType ItemType { get; private set; }

        public string ItemName { get; private set; }

        /// <summary>
        /// Both of these read the helper's VemData, so they can only be used after Prepare or one
        /// of the export methods has created ExportHlp.
        /// </summary>
        public IParameterValueProvider ParameterValueProvider { get { return ExportHlp.VemData.ParameterValueProvider; } }

        public IList<string> ParameterNames { get { return ExportHlp.VemData.ParameterNames.ToList(); } }

        public ExportToOutput(WindowsIdentity wi, string nameSpace, UserAndGroups userAndGroups, string projectPath, d7projectItemType itemType, string itemName, NameValueCollection extraParameters)
        {
            WindowsIdentity = wi;
            NameSpace = nameSpace;
            // Stores the object returned by Clone rather than the caller's instance. A null
            // userAndGroups throws NullReferenceException here.
            UserAndGroups = (UserAndGroups)userAndGroups.Clone();
            ProjectPath = projectPath;
            ItemType = itemType;
            ItemName = itemName;
            _extraParameters = extraParameters;
        }

        ~ExportToOutput()
        {
            Dispose();
        }

        public int Prepare(HttpContext context)
        {
            DisposeExportHlp();
            // Parameter values come from the request query string together with the extra
            // parameters. The returned number is whatever PrepareNewExport reports.
            ExportHlp = new VemExportHlp(WindowsIdentity, new ParameterValueProvider(context.Request, _extraParameters), @"c:\temp\publication");
            return ExportHlp.PrepareNewExport(UserAndGroups.User, ProjectPath, ItemType, ItemName);
        }

        internal string ExportToXMLBigData(HttpContext context)
        {
            // Without a prior Prepare, the helper is created here and the full export runs with
            // project path, item type and item name. With one, only the user is passed and the
            // prepared export continues. The two methods below follow the same pattern.
            if (ExportHlp == null)
            {
                ExportHlp = new VemExportHlp(WindowsIdentity, new ParameterValueProvider(context.Request, _extraParameters), @"c:\temp\publication");
                return ExportHlp.ExportToXMLBigData(UserAndGroups.User, ProjectPath, ItemType, ItemName);
            }
            return ExportHlp.ExportToXMLBigData(UserAndGroups.User);
        }

        internal string ExportToXMLData(HttpContext context)
        {
            if (ExportHlp == null)
            {
                ExportHlp = new VemExportHlp(WindowsIdentity, new ParameterValueProvider(context.Request, _extraParameters), @"c:\temp\publication");
                return ExportHlp.ExportToXMLData(UserAndGroups.User, ProjectPath, ItemType, ItemName);
            }
            return ExportHlp.ExportToXMLData(UserAndGroups.User);
        }

        internal string ExportToAtom(HttpContext context)
        {
            if (ExportHlp == null)
            {
                ExportHlp = new VemExportHlp(WindowsIdentity, new ParameterValueProvider(context.Request, _extraParameters), @"c:\temp\publication");
                return ExportHlp.ExportToAtom(UserAndGroups.User, ProjectPath, ItemType, ItemName);
            }
            return ExportHlp.ExportToAtom(UserAndGroups.User);
        }

        public delegate string ExportToOutputDelegate(HttpContext context);

        protected string PerformExport(HttpContext context, ExportToOutputDelegate exportHlpMethod)
        {
            try
            {
                // Only invokes the given method. A VemExportHlpException is rethrown unchanged,
                // and other exceptions propagate as well.
                return exportHlpMethod(context);
            }
            catch (VemExportHlpException)
            {
                throw;
            }
        }

        private void DisposeExportHlp()
        {
            if (ExportHlp != null)
            {
                ExportHlp.Dispose();
                ExportHlp = null;
            }
        }

        public virtual void Dispose()
        {
            if (!_disposed)
            {
                try
                {
                    // Any exception while disposing the helper is swallowed, so _disposed is still
                    // set and later calls, including the finalizer's, do nothing.
                    DisposeExportHlp();
                }
                catch (Exception)
                {
                }
                _disposed = true;
            }
        }
    }
}
