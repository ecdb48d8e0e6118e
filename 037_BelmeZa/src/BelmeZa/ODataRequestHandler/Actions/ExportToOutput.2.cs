/*
 * Holds the identity, user, project item and request parameters for one export, and drives an
 * export helper that writes output files into ExportFolder. There are two ways to run an export.
 * Prepare can be called first: it replaces any earlier helper and starts a new export for the
 * item, and the later export call then passes only the user. Or an export method can be called
 * directly: it creates the helper itself and passes the full item description. The three export
 * methods share this lazy-creation pattern, and derived classes hand them to PerformExport as
 * delegates. The helper is the only resource this class owns, and Dispose releases it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Security.Principal;
using PROJECTLib;
using ZalviRo.Secure.ProdData;
using ZalviRo.RENRINO.Vem.Client;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using System.Collections.Specialized;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public abstract class ExportToOutput : IDisposable
    {
        public WindowsIdentity WindowsIdentity { get; set; }
        public string NameSpace { get; private set; }
        public UserAndGroups UserAndGroups { get; private set; }
        public string ProjectPath { get; private set; }
        public d7projectItemType ItemType { get; private set; }
        public string ItemName { get; private set; }
        public VemExportHlp ExportHlp { get; private set; }
        /// <summary>
        /// Both properties read through ExportHlp, so they throw until Prepare or an export method
        /// has created it; ParameterNames also builds a new list on each read.
        /// </summary>
        public IParameterValueProvider ParameterValueProvider => ExportHlp.VemData.ParameterValueProvider;
        public IList<string> ParameterNames => ExportHlp.VemData.ParameterNames.ToList();
        protected NameValueCollection _extraParameters;

        /// <summary>
        /// Folder the engine writes the exports into: appSettings "ODataExportPath" when set, else the
        /// Windows folder the site was written for.
        /// </summary>
        public static string ExportFolder { get; set; } = System.Configuration.ConfigurationManager.AppSettings["ODataExportPath"] ?? @"c:\temp\publication";

        public ExportToOutput(
            WindowsIdentity wi,
            string nameSpace,
            UserAndGroups userAndGroups,
            string projectPath, 
            PROJECTLib.d7projectItemType itemType,
            string itemName,
            NameValueCollection extraParameters)
        {
            this.WindowsIdentity = wi;
            this.NameSpace = nameSpace;
            // Keeps the result of Clone rather than the caller's instance, so this export works on
            // its own UserAndGroups object.
            this.UserAndGroups = (UserAndGroups)userAndGroups.Clone();
            this.ProjectPath = projectPath;
            this.ItemType = itemType;
            this.ItemName = itemName;
            _extraParameters = extraParameters;
        }

        ~ExportToOutput()
        {
            Dispose();
        }

        public int Prepare(HttpContext context)
        {
            // Releases any helper left by an earlier Prepare before replacing it, so each call
            // starts from a fresh helper.
            DisposeExportHlp();

            this.ExportHlp = new VemExportHlp(
                this.WindowsIdentity,
                new InfraStructure.ParameterValueProvider(context.Request, this._extraParameters),
                ExportFolder
                );
            return this.ExportHlp.PrepareNewExport(
                this.UserAndGroups.User,
                this.ProjectPath,
                this.ItemType,
                this.ItemName
                );
        }

        internal string ExportToXMLBigData(HttpContext context)
        {
            // Without a helper, the item description must be passed in full. Once a helper exists,
            // whether created here or by Prepare, the short overload taking only the user is used,
            // so later calls on this object reuse the same helper and item.
            if (this.ExportHlp == null)
            {
                this.ExportHlp = new VemExportHlp(
                    this.WindowsIdentity,
                    new InfraStructure.ParameterValueProvider(context.Request, this._extraParameters),
                    ExportFolder
                    );

                return this.ExportHlp.ExportToXMLBigData(
                    this.UserAndGroups.User,
                    this.ProjectPath,
                    this.ItemType,
                    this.ItemName
                    );
            }

            return this.ExportHlp.ExportToXMLBigData(this.UserAndGroups.User);
        }

        internal string ExportToXMLData(HttpContext context)
        {
            if (this.ExportHlp == null)
            {
                this.ExportHlp = new VemExportHlp(
                    this.WindowsIdentity,
                    new InfraStructure.ParameterValueProvider(context.Request, this._extraParameters),
                    ExportFolder
                    );

                return this.ExportHlp.ExportToXMLData(
                    this.UserAndGroups.User,
                    this.ProjectPath,
                    this.ItemType,
                    this.ItemName
                    );
            }

            return this.ExportHlp.ExportToXMLData(this.UserAndGroups.User);
        }

        internal string ExportToAtom(HttpContext context)
        {
            if (this.ExportHlp == null)
            {
                this.ExportHlp = new VemExportHlp(
                    this.WindowsIdentity,
                    new InfraStructure.ParameterValueProvider(context.Request, this._extraParameters),
                    ExportFolder
                    );

                return this.ExportHlp.ExportToAtom(
                    this.UserAndGroups.User,
                    this.ProjectPath,
                    this.ItemType,
                    this.ItemName
                    );
            }

            return this.ExportHlp.ExportToAtom(this.UserAndGroups.User);
        }

        public delegate string ExportToOutputDelegate(HttpContext context);

        /// <summary>
        /// Runs the chosen export method; the catch rethrows with a bare throw, so the exception
        /// reaches the caller with its stack trace unchanged.
        /// </summary>
        protected string PerformExport(HttpContext context, ExportToOutputDelegate exportHlpMethod)
        {
            try
            {
                return exportHlpMethod(context);
            }
            catch (VemExportHlpException)
            {
                throw;
            }
        }

        private void DisposeExportHlp()
        {
            if (this.ExportHlp != null)
            {
                ExportHlp.Dispose();
                this.ExportHlp = null;
            }
        }

        private bool _disposed = false;

        public virtual void Dispose()
        {
            if (!_disposed)
            {
                // Failures while releasing the helper are swallowed, so Dispose does not throw,
                // including when the finalizer calls it; the flag makes every later call do
                // nothing.
                try
                {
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
