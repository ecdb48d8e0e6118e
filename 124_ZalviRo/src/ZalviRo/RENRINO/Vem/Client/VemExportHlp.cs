using ZalviRo.Core.Security.Principal;
using D7COOKIXLib;
using D7VEMLib;
using PROJECTLib;
using System;
using System.Linq;
using System.Security.Principal;

namespace ZalviRo.RENRINO.Vem.Client
{
    /// <summary>
    /// Wrapper for the D7VEM calls: 
    /// by passing the necessary data (course project path, item type and name, output format), 
    /// it generates the artifacts (PDF, XML, etc.)
    /// </summary>
    public class VemExportHlp : IDisposable
    {
        /// <summary>
        /// Null after Dispose or DetachVemExportData. From then on every export method fails on
        /// this instance.
        /// </summary>
        public VemExportData VemData { get; private set; }
        public string PreferredExportFolder { get; private set; }

        #region Constructors
        /// <summary>
        /// With no WindowsIdentity there is no impersonation, and process and thread ids are sent
        /// as 0.
        /// </summary>
        public VemExportHlp(IParameterValueProvider parameterValueProvider, string preferredExportFolder = @"c:\temp\publication")
            : this(null, parameterValueProvider, preferredExportFolder)
        {

        }

        /// <summary>
        /// parameterValueProvider must be non-null before ExportToOutput runs; this constructor
        /// does not replace null.
        /// </summary>
        public VemExportHlp(WindowsIdentity wi, IParameterValueProvider parameterValueProvider, string preferredExportFolder = @"c:\temp\publication")
        {
            this.VemData = new VemExportData(wi);
            this.VemData.ParameterValueProvider = parameterValueProvider;
            this.PreferredExportFolder = preferredExportFolder;
        }

        /// <summary>
        /// The default provider has an empty map, so every parameter keeps its default value.
        /// </summary>
        public VemExportHlp(string preferredExportFolder = @"c:\temp\publication")
            : this(new ParameterValueProvider(), preferredExportFolder)
        {
        }

        #endregion

        /// <summary>
        /// Normal destructor, will cleanup the VEM export.
        /// </summary>
        ~VemExportHlp()
        {
            // Runs Dispose on the finalizer thread, which makes COM calls to end the export. After
            // an explicit Dispose or a detach it does nothing.
            this.Dispose();
        }

        #region Convenience methods
        public string ExportToXMLBigData(string user, string projectPath, d7projectItemType itemType, string itemName)
        {
            // The format name is passed verbatim and must match an output format name known to the
            // export service.
            return ExportToOutput(user, projectPath, itemType, itemName, "XML Big Data");
        }

        public string ExportToXMLBigData(string user)
        {
            return ExportToOutput(user, "XML Big Data");
        }

        public string ExportToXMLData(string user, string projectPath, d7projectItemType itemType, string itemName)
        {
            return ExportToOutput(user, projectPath, itemType, itemName, "XML Data");
        }

        public string ExportToXMLData(string user)
        {
            return ExportToOutput(user, "XML Data");
        }

        public string ExportToAtom(string user, string projectPath, d7projectItemType itemType, string itemName)
        {
            return ExportToOutput(user, projectPath, itemType, itemName, "Atom");
        }

        public string ExportToAtom(string user)
        {
            return ExportToOutput(user, "Atom");
        }
        #endregion


        /// <summary>
        /// step 1
        /// </summary>
        public int PrepareNewExport(string user, string projectPath, d7projectItemType itemType, string itemName)
        {
            return VemData.PrepareNewExport(user, projectPath, itemType, itemName);
        }

        /// <summary>
        /// step 2
        /// </summary>
        public string ExportToOutput(string user, string outputFormatName)
        {
            return VemData.ExportToOutput(user, outputFormatName, this.PreferredExportFolder);
        }

        /// <summary>
        /// Convenience method: both steps.
        /// </summary>
        public string ExportToOutput(string user, string projectPath, d7projectItemType itemType, string itemName, string outputFormatName)
        {
            return VemData.ExportToOutput(user, projectPath, itemType, itemName, outputFormatName, this.PreferredExportFolder);
        }

        /// <summary>
        /// The VemExportData object will be detached from the current object,
        /// the resources won't be cleaned up, therefore the client can work with the export data (PDF, XML, etc.)
        /// later on.
        /// </summary>
        public VemExportData DetachVemExportData()
        {
            // From here the caller owns the returned object and must dispose it. This helper's
            // Dispose and finalizer no longer touch it.
            VemExportData detachedOne = VemData;
            VemData = null;
            return detachedOne;
        }

        #region IDisposable Members

        private bool disposed = false;

        public virtual void Dispose()
        {
            if (!disposed)
            {
                if (VemData != null)
                {
                    VemData.Dispose();
                    VemData = null;
                }
                disposed = true;
            }
        }

        #endregion
    }
}
