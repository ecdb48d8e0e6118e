/*
 * COM-visible enum of OAuth2 providers; None and Unknown are both 0, so either name matches an
 * unset value.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.OAuth2.Client.Common
{
    [ComVisible(true)]
    [Guid("6A771B5A-62D5-4E07-9C49-38D6639C07CC")]
    public enum OAuth2ProviderType
    {
        None = Unknown,
        Unknown = 0,
        Azure,
        Google
    }
}
