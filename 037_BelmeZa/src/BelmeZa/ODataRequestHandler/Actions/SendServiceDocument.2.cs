/*
 * Writes the OData service document to the response. A metadata model is built from the provider's
 * entity type info under the given namespace, XML headers are added, and the model then serializes
 * the document for the stored service root into the output stream.
 */
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using System.Web;
using ZalviRo.MS.OData.Metadata;

namespace BelmeZa.ODataRequestHandler.Actions
{
  public class SendServiceDocument : IAction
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
      HttpResponse response = context.Response;
      var entities = _metadataProvider.EntitiesTypeInfo;

      ZalviRo.MS.OData.Metadata.Model model =
        ZalviRo.MS.OData.Metadata.Model.FromEntitiesTypeInfo(_nameSpace, entities);

      // Headers are added before any body bytes are written to OutputStream below.
      Utils.AddXmlHeaders(context);

      model.SerializeServiceDocument(_serviceRoot, response.OutputStream);
    }

    public virtual void Dispose()
    {
    }
  }
}
