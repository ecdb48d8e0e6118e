/*
 * Action that writes the OData service document for a namespace's entities as XML. Each Execute
 * builds a new Model from the provider's entity descriptions instead of calling GetModel, then
 * sets XML headers before serializing with the given service root.
 */
using System;
using System.Web;
using ZalviRo.MS.OData.Metadata;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class SendServiceDocument : IAction, IDisposable
    {
        private string _serviceRoot;
        private string _nameSpace;
        private IMetadataProvider _metadataProvider;

        public SendServiceDocument(string serviceRoot, string nameSpace, IMetadataProvider metadataProvider)
        {
            _serviceRoot = serviceRoot;
            _nameSpace = nameSpace;
            _metadataProvider = metadataProvider;
        }

        public void Execute(HttpContext context)
        {
            var response = context.Response;
            var entitiesTypeInfo = _metadataProvider.EntitiesTypeInfo;
            var model = Model.FromEntitiesTypeInfo(_nameSpace, entitiesTypeInfo);
            Utils.AddXmlHeaders(context);
            model.SerializeServiceDocument(_serviceRoot, response.OutputStream);
        }

        public virtual void Dispose()
        {
        }
    }
}
