/*
 * COM-visible entry point that returns the model parameters for a user and a model file path by
 * delegating to ModelParameters.GetModelParameters.
 */
using System;
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace ZalviRo.Secure.ProdData.Model
    {
    /// <summary>
    /// The fixed Guid identifies the class to COM clients, and ComDefaultInterface makes
    /// IModelParametersProvider its default interface.
    /// </summary>
    [ComVisible(true),Guid("1553B0C7-2E57-4F22-9602-467F576E48B9"),
    ComDefaultInterface(typeof(IModelParametersProvider))]
    public class ModelParametersProvider : IModelParametersProvider
    {
        #region IModelParametersProvider Members

        /// <summary>
        /// This explicit implementation and the public method below do the same work; the public
        /// one lets the filter be left out.
        /// </summary>
        IModelParameters IModelParametersProvider.GetModelParameters(string userOrExternallyAuthenticatedString, string modelFilePath, IGetModelParametersFilter filter)
        {
            return ModelParameters.GetModelParameters(userOrExternallyAuthenticatedString, modelFilePath, filter);
        }

        public IModelParameters GetModelParameters(string userOrExternallyAuthenticatedString, string modelFilePath, IGetModelParametersFilter filter = null)
        {
            return ModelParameters.GetModelParameters(userOrExternallyAuthenticatedString, modelFilePath, filter);
        }

        #endregion
    }

}
