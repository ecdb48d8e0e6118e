/*
 * Declares the COM-visible contracts for reading a model file's parameters for a user. A provider
 * returns an IModelParameters for a user string and a model path. Each parameter in it links back
 * to that collection and exposes its values as strings, and an optional filter is asked about each
 * parameter name.
 */
using SECHLPSXLib;
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Model
{
    [ComVisible(true)]
    [Guid("67FAE2CE-D06D-4A70-BB7B-E83673C7DA85")]
    public interface IModelParameter
    {
        IModelParameters Parameters { get; }
        string Name { get; }
        string[] GetValues();
        string ToString();
    }

    [ComVisible(true)]
    [Guid("261E6990-ED93-4646-8514-D0FBF2956ED1")]
    public interface IGetModelParametersFilter
    {
        bool IncludeThisParameter(string name);
    }

    [ComVisible(true)]
    [Guid("180F4DE2-D6FA-4697-9449-478656099335")]
    public interface IModelParameters
    {
        string User { get; }
        string ModelFilePath { get; }

        IModelParameter[] GetParameters();
    }

    [ComVisible(true)]
    [Guid("FE438CFE-5471-463D-9A83-E261291A27BC")]
    public interface IModelParametersProvider
    {
        IModelParameters GetModelParameters(string userOrExternallyAuthenticatedString, string modelFilePath, IGetModelParametersFilter filter = null);
    }
}
