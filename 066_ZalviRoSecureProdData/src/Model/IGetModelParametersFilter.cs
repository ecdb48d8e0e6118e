/*
 * COM-visible callback that decides by name whether a model parameter is kept in a result.
 */
namespace ZalviRo.Secure.ProdData.Model {
    using System;
    using System.Runtime.InteropServices;

    [GuidAttribute("261E6990-ED93-4646-8514-D0FBF2956ED1")]
    [ComVisible(true)]
    public interface IGetModelParametersFilter {
        bool IncludeThisParameter(String name);
    }
}
