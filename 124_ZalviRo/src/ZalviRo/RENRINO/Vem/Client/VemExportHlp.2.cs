/*
 * Wraps a VemExportData object with export shortcuts for each format and a preferred export
 * folder. Every constructor ends in the one taking a WindowsIdentity. That constructor builds the
 * VemExportData, hands it the parameter value provider and stores the folder; the other two supply
 * a null identity or a new ParameterValueProvider. Each export method forwards to VemData, so
 * VemData must still be set. After Dispose or DetachVemExportData it is null, and those calls
 * throw NullReferenceException.
 */
using System;
using PROJECTLib;
using System.Security.Principal;


namespace ZalviRo.RENRINO.Vem.Client
{
    public class VemExportHlp : IDisposable
    {
        /// <summary>
        /// Guards Dispose so VemData is disposed at most once, even when the finalizer runs after
        /// an explicit call.
        /// </summary>
        bool disposed = false;

        public VemExportData VemData { get; private set; }
        public string PreferredExportFolder { get; private set; }

        /// <summary>
        /// Passes a null WindowsIdentity on to the main constructor; all three constructors use the
        /// same default folder.
        /// </summary>
        public VemExportHlp(IParameterValueProvider parameterValueProvider, string preferredExportFolder = @"c:\temp\publication")
            : this(null, parameterValueProvider, preferredExportFolder)
        {
        }

        public VemExportHlp(WindowsIdentity wi, IParameterValueProvider parameterValueProvider, string preferredExportFolder = @"c:\temp\publication")
        {
            VemData = new VemExportData(wi);
            VemData.ParameterValueProvider = parameterValueProvider;

            this.PreferredExportFolder = preferredExportFolder;
        }

        public VemExportHlp(string preferredExportFolder = @"c:\temp\publication"): this(new ParameterValueProvider(), preferredExportFolder)
        {
        }

        /// <summary>
        /// Runs the same Dispose path, so a helper that was never disposed still calls Dispose on
        /// its VemExportData when collected.
        /// </summary>
        ~VemExportHlp()
        {
            Dispose();
        }

        #region Export metodljai

        /// <summary>
        /// The format shortcuts differ only in the output format name they pass, such as "XML Big
        /// Data", and in whether they pass the project path, item type and item name along with
        /// PreferredExportFolder.
        /// </summary>
        public string ExportToXMLBigData(string user, string projectPath, d7projectItemType itemType, string itemName)
        {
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

        /// <summary>
        /// Returns whatever int VemExportData.PrepareNewExport returns; unlike the export calls, it
        /// passes no folder argument.
        /// </summary>
        public int PrepareNewExport(string user, string projectPath, d7projectItemType itemType, string itemName)
        {
            return VemData.PrepareNewExport(user, projectPath, itemType, itemName);
        }

        public string ExportToOutput(string user, string outputFormatName)
        {
            return VemData.ExportToOutput(user, outputFormatName, PreferredExportFolder);
        }

        public string ExportToOutput(string user, string projectPath, d7projectItemType itemType, string itemName, string outputFormatName)
        {
            return VemData.ExportToOutput(user, projectPath, itemType, itemName, outputFormatName, PreferredExportFolder);
        }
        #endregion

        /// <summary>
        /// Dobavljanje internog objekta i brisanje reference od objekta.
        /// </summary>
        public VemExportData DetachVemExportData()
        {
            // Clearing the property hands ownership to the caller, because a later Dispose finds
            // VemData null and leaves the detached object undisposed.
            var ret = VemData;
            VemData = null;
            return ret;
        }

        #region Dispose logic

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
