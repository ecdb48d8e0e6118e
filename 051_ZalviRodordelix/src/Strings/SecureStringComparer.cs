namespace ZalviRo.dordelix.Strings
{
    using System;
    using System.Collections.Generic;
    using System.Security;

    using ZalviRo.dordelix.Strings;

    // http://stackoverflow.com/questions/485255/compare-two-system-security-securestring-values
    public class SecureStringComparer : IComparer<SecureString>
    {
        /// <summary>
        /// When set, null compares as empty, so null equals an empty SecureString.
        /// </summary>
        public bool TreatNullAsEmptyString { get; set; }
        public int Compare(SecureString x, SecureString y)
        {
            //
            // This would be easy if we were working with System.Strings: x.CompareTo(y);
            // But we don't, so we need to do it the hard way.
            //
            if (!this.TreatNullAsEmptyString)
            {
                // Without TreatNullAsEmptyString, null sorts before any non-null value, even an
                // empty one.
                if (x == null)
                {
                    if (y == null)
                        return 0;   // They're both null
                    else
                        return -1;  // y is greater
                }
                else
                {
                    if (y == null)
                        return 1;  // x is greater
                }       // if y == null
            }       // we're treating null as empty string, so we fall through this code.
            //
            // unpack both SecureString values into clear format and do a value comparison. 
            //
            string clearX = x != null ? x.ToNonSecureString() : string.Empty;
            string clearY = y != null ? y.ToNonSecureString() : string.Empty;
            try
            {
                // string.CompareTo compares by the current culture, not ordinally.
                return clearX.CompareTo(clearY);
            }
            finally
            {
                // Runs in finally, so the clear copies are wiped whether or not the comparison
                // throws.
                clearX.Wipe(WipeBehavior.Zero);
                clearY.Wipe(WipeBehavior.Zero);
            }
        }
    }     // Securestringcomparer class
}     // namespace
