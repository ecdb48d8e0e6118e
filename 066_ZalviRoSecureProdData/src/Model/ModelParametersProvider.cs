/*
 * COM-visible entry point that builds a ModelParameters for a user string and a model file path.
 * The explicit interface method and the public method both pass their arguments straight to
 * ModelParameters.GetModelParameters, so COM and .NET callers get the same result.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Model
{
    [Guid("1553B0C7-2E57-4F22-9602-467F576E48B9")]
    [ComDefaultInterface(typeof(IModelParametersProvider))]
    [ComVisible(true)]
    public class ModelParametersProvider : IModelParametersProvider
    {
        IModelParameters IModelParametersProvider.GetModelParameters(string userOrExternallyAuthenticatedString, string modelFilePath, IGetModelParametersFilter filter = null)
        {
            return ModelParameters.GetModelParameters(userOrExternallyAuthenticatedString, modelFilePath, filter);
        }

        public IModelParameters GetModelParameters(string userOrExternallyAuthenticatedString, string modelFilePath, IGetModelParametersFilter filter = null)
        {
            return ModelParameters.GetModelParameters(userOrExternallyAuthenticatedString, modelFilePath, filter);
        }
    }
}
