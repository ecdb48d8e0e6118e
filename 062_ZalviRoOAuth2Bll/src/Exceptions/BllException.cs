/*
 * Defines the BLL error codes and an exception that carries one of them. Every constructor passes
 * a message, an optional inner exception and a code to the generic base, and uses Generic when no
 * code is given.
 */
using System;

namespace ZalviRo.OAuth2.Bll.Exceptions
{
    // Types of error.
    public enum BllErrorCode { Generic = -1, NoError = 0, Ok = 0,
                               /// <summary>
                               /// NoError and Ok share the value 0, so they compare equal.
                               /// </summary>
                               UnsupportedAuthencationMode = 1,
                               DelayExpiredOrInvalidParametersForLogin = 2,
                               AuthenticationFailed = 3,
                               /// <summary>
                               /// Later members have no explicit values, so they count up from
                               /// 1000: InvalidResponseType is 1001 and InvalidRedirectUri is 1002.
                               /// Inserting a member here shifts every code after it.
                               /// </summary>
                               InvalidClientId = 1000, InvalidResponseType, InvalidRedirectUri,
                               InvalidRedirectUriHttpsRequired, InvalidAccessType,
                               InvalidGrantType,
                               InvalidGrant, InvalidAuthorizationCode,
                               InvalidSecret, UnsupportedGrantType, AccessTokenHasExpiredOrDoesNotExist,
                               RefreshTokenHasExpiredOrDoesNotExist,
                               PKCERequired, InvalidCodeVerifier, InvalidOrigin}

    /// <summary>
    /// Represents a class to throw exceptions inside of ZalviRo.OAuth2 BLL service class BllException.
    /// </summary>
    public class BllException : ZalviRo.Core.Exception<BllErrorCode>
    {
        // Constructor.
        public BllException(String msg, BllErrorCode type)
            : base(msg, null, type)
        { }

        public BllException(String msg)
            : base(msg, null, BllErrorCode.Generic)
        { }

        /// <summary>
        /// The message is empty, so only the code identifies the error.
        /// </summary>
        public BllException(BllErrorCode type)
            : base(String.Empty, null, type)
        { }

        public BllException(String msg, Exception innerException, BllErrorCode type)
            : base(msg, innerException, type)
        { }

        public BllException(String msg, Exception innerException)
            : base(msg, innerException, BllErrorCode.Generic)
        { }
    }
}
