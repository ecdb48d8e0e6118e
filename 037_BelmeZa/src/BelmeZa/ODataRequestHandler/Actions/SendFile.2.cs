/*
 * Sends the file named by an IFilePathProvider with that provider's content type. The provider's
 * path must already be set, for example by running its export, before Execute.
 */
using System.Web;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class SendFile : IAction
    {
        IFilePathProvider _iFilePathProvider;

        public SendFile(IFilePathProvider iFilePathProvider)
        {
            this._iFilePathProvider = iFilePathProvider;
        }

        public void Execute(HttpContext context)
        {
            Utils.SendFile(context, this._iFilePathProvider.FilePath, this._iFilePathProvider.ContentType);
        }

        public void Dispose()
        {
        }
    }
}
