/*
 * Holds a fixed set of entity type descriptions for a namespace. It builds their Model on the
 * first GetModel call and returns that same instance afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using ZalviRo.MS.OData.Metadata;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public class MetadataProvider : IMetadataProvider
    {
        private string _nameSpace;
        private IEntityTypeInfo[] _entitiesTypeInfo;
        private Model _model;

        public MetadataProvider(string nameSpace, IList<IEntityTypeInfo> entitiesTypeInfo)
        {
            _nameSpace = nameSpace;
            // The list is copied into an array here, so later changes to the caller's list are not
            // seen.
            _entitiesTypeInfo = entitiesTypeInfo.ToArray();
        }

        public IEntityTypeInfo[] EntitiesTypeInfo { get { return _entitiesTypeInfo; } }

        public Model GetModel()
        {
            if (_model == null)
                _model = Model.FromEntitiesTypeInfo(_nameSpace, EntitiesTypeInfo);
            return _model;
        }
    }
}
