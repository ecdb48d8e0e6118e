/*
 * Splits and builds Windows language identifiers: a LANGID is an LCID's low 16 bits, with the
 * primary language in its low 10 bits and the sublanguage above them, and the sort ID is in LCID
 * bits 16 to 19.
 */
using System.Globalization;

namespace ZalviRo.dordelix.Globalization {
    public static class Helper {

        public static ushort LANGIDFROMLCID(int lcid) {
            return (ushort)lcid;
        }

        public static ushort MAKELANGID(byte primaryLanguage, byte subLanguage) {
            // For example, primary 0x09 and sublanguage 0x01 give (1 << 10) | 0x09 = 0x0409, and
            // PRIMARYLANGID and SUBLANGID take that value apart again.
            return (ushort)(((ushort)subLanguage << 10) | (ushort)primaryLanguage);
        }

        public static byte PRIMARYLANGID(ushort languageId) {
            return (byte)((languageId) & 0x3ff);
        }

        public static byte SUBLANGID(ushort languageId) {
            return (byte)((languageId) >> 10);
        }

        public static ushort SORTIDFROMLCID(int lcid) {
            return (ushort)((((uint)(lcid)) >> 16) & 0xf);
        }

        /// <summary>
        /// Reads the UI culture, while the method below reads the thread's formatting culture.
        /// </summary>
        public static int GetCurrentUserPrimaryNeutralLangId() {
            return Helper.PRIMARYLANGID(Helper.LANGIDFROMLCID(System.Globalization.CultureInfo.CurrentUICulture.LCID));
        }

        public static int GetCurrentSystemPrimaryNeutralLangId() {
            return Helper.PRIMARYLANGID(Helper.LANGIDFROMLCID(System.Globalization.CultureInfo.CurrentCulture.LCID));
        }

    }
}
