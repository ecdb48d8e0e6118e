/*
 * Default parameter filter that accepts every parameter name, so nothing is dropped.
 */
namespace ZalviRo.Secure.ProdData.Model.InfraStructure
{
    class GetAllModelParametersFilter : IGetModelParametersFilter
    {
        public bool IncludeThisParameter(string name)
        {
            return true;
        }
    }
}
