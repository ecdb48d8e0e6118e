/*
 * COM-visible set of model parameters resolved for one user and one model file path, listed as an
 * IModelParameter array.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Model {
    [GuidAttribute("180F4DE2-D6FA-4697-9449-478656099335")]
    [ComVisible(true)]
    public interface IModelParameters {

        String User {
            get;
        }

        String ModelFilePath {
            get;
        }

        IModelParameter[] GetParameters();

    }

}
