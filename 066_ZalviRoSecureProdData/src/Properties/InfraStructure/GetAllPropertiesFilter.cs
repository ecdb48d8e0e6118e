/*
 * Default property filter that keeps every property name, so nothing is dropped.
 */
using ZalviRo.Secure.ProdData.Model;

namespace ZalviRo.Secure.ProdData.Properties.InfraStructure
{
    class GetAllPropertiesFilter : IGetPropertiesFilter
    {
        public bool IncludeThisProperty(string name)
        {
            return true;
        }
    }
}
