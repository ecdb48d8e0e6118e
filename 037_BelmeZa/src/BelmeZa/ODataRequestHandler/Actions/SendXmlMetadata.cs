/*
 * Action that writes the schema of a namespace's entities as XML. Every Execute builds a new Model
 * from the provider's entity descriptions rather than calling GetModel, and XML headers are set
 * before serialization begins.
 */
using System;
using System.Web;
using ZalviRo.MS.OData.Metadata;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;

namespace BelmeZa.ODataRequestHandler.Actions
{
    public class SendXmlMetadata : IAction, IDisposable
    {
        private string _nameSpace;
        private IMetadataProvider _metadataProvider;

        public SendXmlMetadata(string nameSpace, IMetadataProvider metadataProvider)
        {
            _nameSpace = nameSpace;
            _metadataProvider = metadataProvider;
        }

        public void Execute(HttpContext context)
        {
            var response = context.Response;
            var entitiesTypeInfo = _metadataProvider.EntitiesTypeInfo;
            var model = Model.FromEntitiesTypeInfo(_nameSpace, entitiesTypeInfo);
            Utils.AddXmlHeaders(context);
            model.SerializeSchema(response.OutputStream);
        }

        public virtual void Dispose()
        {
        }
    }
}
