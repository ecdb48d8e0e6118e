/*
 * Keeps recently verified Argon2 results per key, so that repeating a password skips the slow
 * native verification. The password itself is not stored. Validate compares an HMAC-SHA256 digest
 * of it, keyed with random bytes made once per cache instance. The expiry deadline is
 * MinutesBeforeExpiration from creation. Add stores a hash string with no digest, so the next
 * Validate for that key must run the full verification before later calls can hit.
 */
using ZalviRo.Core.Collections.Generic;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ZalviRo.Argon2.Caching
{
    public class ValidatedPasswordCacheValue : CacheExpiration<string, ValidatedPasswordCacheValue>
    {
        public string Data { get; set; }

        internal byte[] PasswordDigest { get; set; }

        public ValidatedPasswordCacheValue(DateTime expirationTime) : base(expirationTime, 0.0) { }
    }

    public class ValidatedPasswordCache : SynchronizedCache<string, ValidatedPasswordCacheValue>
    {
        public double MinutesBeforeExpiration { get; private set; }

        /// <summary>
        /// The key is random per instance, so digests from one cache never match those of another
        /// cache or a later run.
        /// </summary>
        private readonly byte[] digestKey = CreateDigestKey();

        public ValidatedPasswordCache(double minutesBeforeExpiration = 2) : base()
        {
            MinutesBeforeExpiration = minutesBeforeExpiration;

        }

        /// <summary>
        /// This is a hit only when the entry has a digest equal to this password's and argon2String
        /// is null or equals the cached Data. For example, after Add("u", h), Validate("u", null,
        /// "pw") verifies "pw" against h and stores its digest; a repeat call then returns the
        /// entry without calling Verify. A failed check returns null, or throws Argon2Exception
        /// when throwIfPasswordDoesntMatch is true.
        /// </summary>
        public ValidatedPasswordCacheValue Validate(string key, string argon2String, string password, bool throwIfPasswordDoesntMatch = true)
        {
            var t = Lookup(key);
            byte[] digest = ComputeDigest(password);

            if (t == null || t.PasswordDigest == null || !DigestsEqual(t.PasswordDigest, digest)
                || (argon2String != null && argon2String != t.Data)) //we are not cached for this password
            {
                // A caller-supplied hash takes precedence over the cached one, so a changed hash
                // forces verification again.
                string hashString = argon2String ?? t?.Data;

                //hash string not set - we are not able to cache
                if (hashString == null) return null;
 

                //we were not able to verify password - we are not able to cache
                if ((!Argon2.Wrapper.Verify(hashString, password, throwIfPasswordDoesntMatch))) return null;
            
                //we passed the verification -> create a cache element and add it to the cache
                t = new ValidatedPasswordCacheValue(DateTime.Now.AddMinutes(MinutesBeforeExpiration))
                {
                    Data = hashString,
                    PasswordDigest = digest,
                };

                // This replaces any older entry for the key, including one stored by Add without a
                // digest.
                this[key] = t;

            }

            return t;
        }

        private static byte[] CreateDigestKey()
        {
            byte[] k = new byte[32];
            using (var rng = new RNGCryptoServiceProvider()) rng.GetBytes(k);
            return k;
        }

        private byte[] ComputeDigest(string password)
        {
            using (var hmac = new HMACSHA256(digestKey))
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(password));
        }

        /// <summary>
        /// It ORs the XOR of every byte pair and does not stop at the first difference once the
        /// lengths are equal.
        /// </summary>
        private static bool DigestsEqual(byte[] a, byte[] b)
        {
            if (a.Length != b.Length) return false;
            int diff = 0;
            for (int i = 0; i < a.Length; i++) diff |= a[i] ^ b[i];
            return diff == 0;
        }
        /// <summary>
        /// With no digest stored, the first Validate for this key always falls through to
        /// Wrapper.Verify using this hash string.
        /// </summary>
        public ValidatedPasswordCacheValue Add(string key, string argon2String)
        {
            var t = new ValidatedPasswordCacheValue(DateTime.Now.AddMinutes(MinutesBeforeExpiration))
            {
                Data = argon2String,
            };

            this[key] = t;


            return t;

        }
    }
}
