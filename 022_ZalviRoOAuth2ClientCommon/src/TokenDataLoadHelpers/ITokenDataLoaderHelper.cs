/*
 * Contract for turning a token password and a salt file into entropy bytes; the .NET form gets the
 * password from a provider, and the COM form takes it directly.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.OAuth2.Client.Common.TokenDataLoadHelpers
{
    public interface ITokenDataLoaderHelper : ITokenDataLoaderHelperCOM
    {
        byte[] GetAdditionalEntropy(string saltFilePath, ITokenDataPasswordProvider tokenDataPasswordProvider);
    }

    [ComVisible(true), Guid("14546ED5-CC6B-4120-97CF-33CD194A387F"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITokenDataLoaderHelperCOM
    {
        byte[] GetAdditionalEntropy(string saltFilePath, string tokenPassword);
    }
}
