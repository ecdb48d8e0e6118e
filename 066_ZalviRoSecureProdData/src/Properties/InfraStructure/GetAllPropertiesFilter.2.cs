using ZalviRo.Secure.ProdData.Model;

namespace ZalviRo.Secure.ProdData.Properties.InfraStructure
{
    /// <summary>
    /// Filter for raw access to all the model parameters
    /// </summary>
    internal class GetAllPropertiesFilter : IGetPropertiesFilter
    {
        /// <summary>
        /// We filter everything
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <returns>Wether to include or not the parameter</returns>
        public bool IncludeThisProperty(string name)
        {
            // Accepts every name, including non-permission properties.
            return true;
        }
    }
}
