/*
 * Writes the schema for the provider's entity types to the response. The model is built the same
 * way as for the service document, followed by XML headers and SerializeSchema into the output
 * stream, so the two actions differ only in what the model serializes.
 */
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using System.Web;
using ZalviRo.MS.OData.Metadata;

namespace BelmeZa.ODataRequestHandler.Actions
{
  public class SendXmlMetadata : IAction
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
      HttpResponse response = context.Response;

      var entities = _metadataProvider.EntitiesTypeInfo;

      ZalviRo.MS.OData.Metadata.Model model =
        ZalviRo.MS.OData.Metadata.Model.FromEntitiesTypeInfo(_nameSpace, entities);

      Utils.AddXmlHeaders(context);

      model.SerializeSchema(response.OutputStream);
    }

    public virtual void Dispose()
    {
    }
  }
}
