/*
 * Adapts a properties filter to the model-parameter filter interface. Each parameter name is
 * passed to the wrapped filter, and its answer is returned as is.
 */
using ModelParameter = ZalviRo.Secure.ProdData.Model.IModelParameter;

namespace ZalviRo.Secure.ProdData.Properties.InfraStructure
{
    internal class GetModelParametersFilterwithGetPropertiesFilter : ZalviRo.Secure.ProdData.Model.IGetModelParametersFilter
    {
        private IGetPropertiesFilter _filter;

        public GetModelParametersFilterwithGetPropertiesFilter(IGetPropertiesFilter filter)
        {
            _filter = filter;
        }

        public bool IncludeThisParameter(string name)
        {
            return _filter.IncludeThisProperty(name);
        }
    }
}
