/*
 * Adds protected string entries on top of the plain profile calls. Writes pass the value through
 * Helper.Protect with a scope and entropy, then store the result with WriteProfileString. Reads
 * fetch the entry with GetProfileString and pass it through Helper.Unprotect. The three-argument
 * forms fix the scope to LocalMachine, and a null entropy falls back to one shared static array.
 * Reads return plain stored text unchanged and give the caller's default when unprotecting throws.
 */
using System;
using System.Security.Cryptography;
using ZalviRo.dordelix.Cryptography;

namespace ZalviRo.Data.Ddi.Common
{
    public abstract class ReadWriteConfigWithEncryptionBase : ReadWriteConfigBase, IReadWriteConfigWithEncryption
    {
// ReSharper restore InconsistentNaming
        // Placeholder entropy: supply the deployment's own 32 bytes here.
        private static byte[] _defaultAdditionalEntropyEntropy = new byte[]
        {
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00
        };
        #region IReadWriteConfigWithEncryption
        public string GetCryptedProfileString(string section, string entry, string def)
        {
            return GetCryptedProfileString(section, entry, def, DataProtectionScope.LocalMachine);
        }

        public void WriteCryptedProfileString(string section, string entry, string val)
        {
            // A null value skips encryption and goes straight to WriteProfileString; what the
            // store does with null is up to that override.
            if (val == null)
            {
                WriteProfileString(section, entry, val);
                return;
            }
            WriteCryptedProfileString(section, entry, val, DataProtectionScope.LocalMachine);
        }

        public string GetCryptedProfileString(string section, string entry, string def, DataProtectionScope scope, byte[] additionalEntropy = null)
        {
            var crypted = GetProfileString(section, entry, def);
            // A blank result is returned as is, not replaced by def. For a missing entry this is a
            // blank def, since GetProfileString has already substituted it.
            if(String.IsNullOrWhiteSpace(crypted))
            {
                return crypted;
            }
            // A non-blank def for a missing entry also passes through Uncrypt and comes back
            // unchanged unless it looks protected.
            return Uncrypt(crypted, scope, additionalEntropy) ?? def;
        }

        public void WriteCryptedProfileString(string section, string entry, string val, DataProtectionScope scope, byte[] additionalEntropy = null)
        {
            if (val == null)
            {
                WriteProfileString(section, entry, val);
                return;
            }
            // Encrypt returns blank values unchanged, so whitespace is stored unprotected.
            WriteProfileString(section, entry, Encrypt(val, scope, additionalEntropy));
        }
        #endregion

        /// <summary>
        /// Never throws. On a failure it returns null, so the caller falls back to its default.
        /// </summary>
        private string Uncrypt(string s, System.Security.Cryptography.DataProtectionScope scope = System.Security.Cryptography.DataProtectionScope.LocalMachine, byte[] additionalEntropy = null)
        {
            try
            {
                if (s == null)
                {
                    return s;
                }

                if (additionalEntropy == null)
                {
                    // Reads and writes without explicit entropy both use this one static array, so
                    // it must stay the same for values to round-trip.
                    additionalEntropy = _defaultAdditionalEntropyEntropy;
                }

                // A value counts as protected only when it starts with two hex digits and a dash,
                // such as "3F-..."; anything else, like "abc" or "ab", is returned as stored.
                if ((s.Length >= 3) && (s[2] == '-') && (Uri.IsHexDigit(s[0])) && (Uri.IsHexDigit(s[1])))
                {
                    // Unprotects with LocalMachine regardless of the scope argument. A value
                    // written with CurrentUser scope may therefore fail here and return null
                    // instead.
                    return ZalviRo.dordelix.Cryptography.Helper.Unprotect(s, DataProtectionScope.LocalMachine, additionalEntropy);
                }
                else
                {
                    return s;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        private string Encrypt(string s, System.Security.Cryptography.DataProtectionScope scope = System.Security.Cryptography.DataProtectionScope.LocalMachine, byte[] additionalEntropy = null)
        {
            if (String.IsNullOrWhiteSpace(s))
            {
                return s;
            }
            if (additionalEntropy == null)
            {
                additionalEntropy = _defaultAdditionalEntropyEntropy;
            }
            return ZalviRo.dordelix.Cryptography.Helper.Protect(s, scope, additionalEntropy);
        }
    }
}
