/*
 * Action that streams the file named by an IFilePathProvider, such as a finished export, with that
 * provider's content type. FilePath is read only when Execute runs, so the export must have run
 * first.
 */
using System;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using System.Web;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class SendFile : IAction, IDisposable
    {
        private IFilePathProvider _iFilePathProvider;

        public SendFile(IFilePathProvider iFilePathProvider)
        {
            _iFilePathProvider = iFilePathProvider;
        }

        public void Execute(HttpContext context)
        {
            Utils.SendFile(context, _iFilePathProvider.FilePath, _iFilePathProvider.ContentType);
        }

        public void Dispose()
        {
        }
    }
}
