/*
 * Filter that accepts every parameter name; ModelParameters uses it when a caller passes no
 * filter.
 */
namespace ZalviRo.Secure.ProdData.Model.InfraStructure
{
    internal class GetAllModelParametersFilter : IGetModelParametersFilter
    {
        public bool IncludeThisParameter(string name)
        {
            return true;
        }
    }
}
