/*
 * Supplies a fixed set of entity type infos for a namespace and builds the OData model from them
 * on first request, returning the cached model on later calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZalviRo.MS.OData.Metadata;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public class MetadataProvider : IMetadataProvider
    {
        string _nameSpace;
        IEntityTypeInfo[] _entitiesTypeInfo;
        Model _model;

        public MetadataProvider(string nameSpace, IList<IEntityTypeInfo> entitiesTypeInfo)
        {
            this._nameSpace = nameSpace;
            // Copies the list into an array, so later changes to the caller's list do not change
            // the entities served.
            this._entitiesTypeInfo = entitiesTypeInfo.ToArray();
        }

        public IEntityTypeInfo[] EntitiesTypeInfo
        {
            get { return this._entitiesTypeInfo; }
        }

        public Model GetModel()
        {
            if (this._model == null)
            {
                this._model = ZalviRo.MS.OData.Metadata.Model.FromEntitiesTypeInfo(this._nameSpace, this.EntitiesTypeInfo);
            }
            return this._model;
        }
    }
}
