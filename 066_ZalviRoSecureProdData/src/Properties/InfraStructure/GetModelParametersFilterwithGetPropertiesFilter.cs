/*
 * Adapts a property filter to the model parameter filter interface, so property loading can reuse
 * ModelParameters. Each parameter name is passed straight to the wrapped property filter.
 */
using ZalviRo.Secure.ProdData.Model;

namespace ZalviRo.Secure.ProdData.Properties.InfraStructure
{
    class GetModelParametersFilterwithGetPropertiesFilter : IGetModelParametersFilter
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
