using ZalviRo.Web.Services.Client;
using System.CodeDom.Compiler;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching
{
    /// <summary>
    /// helper class to store both parameters and return value in cache
    /// </summary>
    public class ParametersAndReturnValueHolder
    {
        /// <summary>
        /// parameter property
        /// </summary>
        public OneParameterContainer[] Parameters { get; set; }
        
        /// <summary>
        /// result property
        /// </summary>
        public object ReturnValue { get; set; }
    }
}
