/*
 * Runs the Atom variant of the shared export and keeps the resulting file path. It exposes that
 * path with the Atom content type through IFilePathProvider, so a file-sending action can stream
 * it to the client.
 */
using System.Security.Principal;
using ZalviRo.Secure.ProdData;
using PROJECTLib;
using System.Collections.Specialized;
using System.Web;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class ExportToAtom : ExportToOutput, IAction, IFilePathProvider
    {
        private bool _disposed;

        public string AtomFile { get; private set; }

        public ExportToAtom(WindowsIdentity wi, string nameSpace, UserAndGroups userAndGroups, string projectPath, d7projectItemType itemType, string itemName, NameValueCollection extraParameters)
            : base(wi, nameSpace, userAndGroups, projectPath, itemType, itemName, extraParameters)
        {
        }

        public void Execute(HttpContext context)
        {
            // Goes through PerformExport, which reuses a helper already set up by Prepare or else
            // creates one and runs the full export. The returned path is what FilePath later
            // reports.
            AtomFile = PerformExport(context, this.ExportToAtom);
        }

        public string FilePath { get { return AtomFile; } }

        public string ContentType { get { return "application/atom+xml"; } }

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
