/*
 * Kinds of invalid-access errors; Zero is the enum's default value.
 */
using ZalviRo.Core;

namespace ZalviRo.Secure.ProdData.Permissions.Exceptions
{
    public enum InvalidAccessRequestedExceptionType
    {
        Zero,
        Generic,
        InvalidAccessRequested,
    }
}
