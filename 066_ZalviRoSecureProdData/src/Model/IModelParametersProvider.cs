/*
 * Builds the IModelParameters for a user or externally authenticated string and a model file path;
 * the name filter is optional and defaults to null.
 */
using ZalviRo.Secure.ProdData.Model;
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Model {
    [GuidAttribute("FE438CFE-5471-463D-9A83-E261291A27BC")]
    [ComVisible(true)]
    public interface IModelParametersProvider {

        IModelParameters GetModelParameters(String userOrExternallyAuthenticatedString, String modelFilePath, IGetModelParametersFilter filter = null);
    }

}
