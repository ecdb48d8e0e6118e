/*
 * Gives one process-wide ValidateDigestNonce, backed by a single static DigestNonceHolder. Every
 * instance member forwards to it, so all instances share the same nonces, timeout and trace
 * settings. The static ValidateDigestNonce property exposes the shared object for setting its
 * trace flags.
 */
namespace ZalviRo.Web.Protocol.Http {
    using System.Collections.Generic;

    internal class ValidateDigestNonceStatic : IValidateDigestNonce {
         /// <summary>
         /// Static initializers run in text order, so the holder must stay above
         /// validateDigestNonce; swapping them would pass null to the constructor.
         /// </summary>
         static DigestNonceHolder digestNonceHolder = new DigestNonceHolder();
        static ValidateDigestNonce validateDigestNonce = new ValidateDigestNonce(digestNonceHolder);
        
        public static ValidateDigestNonce ValidateDigestNonce {
            get {
                return validateDigestNonce;
            }
        }

        #region IValidateDigestNonce Members

        public int TimeoutInMinutes {
            get {
                return validateDigestNonce.TimeoutInMinutes;
            }
            set {
                // Changing the timeout through any instance changes it for every instance.
                validateDigestNonce.TimeoutInMinutes = value;
            }
        }

        public bool IsValidNonce(IDictionary<string, string> valsInAuthHeader) {
            return validateDigestNonce.IsValidNonce(valsInAuthHeader);
        }

        public void Add(string nonce) {
            validateDigestNonce.Add(nonce);
        }

        public string GenerateNonce() {
            return validateDigestNonce.GenerateNonce();
        }
        #endregion
    }
}
