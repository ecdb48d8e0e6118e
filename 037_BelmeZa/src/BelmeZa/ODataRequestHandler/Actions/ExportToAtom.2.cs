/*
 * Runs an Atom export through the shared export base class and exposes the resulting file as a
 * path with an Atom content type, so that a file-sending action can stream it. Execute must run
 * before FilePath is read, because AtomFile stays null until then.
 */
using System.Web;
using ZalviRo.Secure.ProdData;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using System.Security.Principal;
using PROJECTLib;
using System.Collections.Specialized;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class ExportToAtom : ExportToOutput, IAction, IFilePathProvider
    {
        public string AtomFile { get; private set; }
        public string FilePath => this.AtomFile;
        public string ContentType => "application/atom+xml";

        public ExportToAtom(
            WindowsIdentity wi,
            string nameSpace,
            UserAndGroups userAndGroups,
            string projectPath, 
            PROJECTLib.d7projectItemType itemType,
            string itemName,
            NameValueCollection extraParameters)
            : base (
                wi,
                nameSpace,
                userAndGroups,
                projectPath,
                itemType,
                itemName,
                extraParameters)
        {
        }

        public void Execute(HttpContext context)
        {
            // Hands the base class's Atom export to PerformExport; whether the export uses a
            // prepared helper or creates a new one depends on whether Prepare ran first.
            this.AtomFile = PerformExport(context, ExportToAtom);
        }

        private bool _disposed = false;

        public override void Dispose()
        {
            if (!_disposed)
            {
                base.Dispose();
                _disposed = true;
            }
        }
    }
}
