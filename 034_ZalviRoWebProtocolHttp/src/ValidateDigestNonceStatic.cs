/*
 * Gives every instance one process-wide ValidateDigestNonce and DigestNonceHolder, so a nonce
 * issued through one module instance validates through any other; also declares the codes for
 * authentication errors.
 */
using System.Collections.Generic;
using System.Web;


namespace ZalviRo.Web.Protocol.Http
{
    /// <summary>
    /// Shares a single ValidateDigestNonce (and its DigestNonceHolder)
    /// across all the instances.
    /// </summary>
    internal class ValidateDigestNonceStatic : IValidateDigestNonce
    {
        /// <summary>
        /// Declared first because static field initialisers run in text order and the validator
        /// below needs this holder.
        /// </summary>
        private static DigestNonceHolder digestNonceHolder = new DigestNonceHolder();
        private static ValidateDigestNonce validateDigestNonce = new ValidateDigestNonce(digestNonceHolder);

        public static ValidateDigestNonce ValidateDigestNonce
        {
            get { return validateDigestNonce; }
        }

        public int TimeoutInMinutes
        {
            get { return validateDigestNonce.TimeoutInMinutes; }
            // Setting the timeout through any instance changes it for all of them.
            set { validateDigestNonce.TimeoutInMinutes = value; }
        }

        public bool IsValidNonce(IDictionary<string, string> valsInAuthHeader)
        {
            return validateDigestNonce.IsValidNonce(valsInAuthHeader);
        }

        public void Add(string nonce)
        {
            validateDigestNonce.Add(nonce);
        }

        public string GenerateNonce()
        {
            return validateDigestNonce.GenerateNonce();
        }
    }

    public enum AuthenticateExceptionEnum
    {
        Zero = 0,             // not used

        Generic = 1,
        QopEqualAuthExpected = 2,
        InvalidHashFlagForMD5 = 3,
        NoIValidateDigestOnce = 4,

        /// <summary>
        /// Codes from here upward are left for custom errors.
        /// </summary>
        FirstCustom = 1000,
    }

}
