/*
 * Defines the text encodings for MD5 hashing, the nonce store contract and the delegate type for
 * the nc merge event.
 */
namespace ZalviRo.Web.Protocol.Http {
    using System;
    using System.Collections.Generic;
    using Win32 = ZalviRo.Core.Win32;
    using System.Web;
    using ZalviRo.Core.Collections.Generic;

    public enum AuthenticateToolsHashFlagsEnum {
        Default = 0,
        /// <summary>
        /// Unicode and Default both equal 0, so at run time the two names cannot be told apart.
        /// </summary>
        Unicode = 0,
        ISO_8859_1 = 1,
        UTF_8 = 2,
        ASCII = 3,
        FirstCustom = 10000
    }

    public interface IValidateDigestNonce {
        int TimeoutInMinutes { get; set; }
        bool IsValidNonce(IDictionary<string, string> valsInAuthHeader);
        void Add(string nonce);
        string GenerateNonce();
    }
    public delegate void SomeNcAssumedToBeLostAndMergePerformedDelegate(object sender, EventArgs e);
}
