/*
 * Reads and writes Windows INI files through the Win32 private profile functions wrapped by
 * Kernel, adding typed values, encrypted strings and section listing. Every call resolves its file
 * name through buildIniPath, so relative names land under PrivatePath when that is set. Numbers
 * are stored as text and parsed back. Encrypted strings go through the data protection helper
 * together with an extra entropy array.
 */
using System;
using System.Text;
using System.IO;

namespace ZalviRo.Core.Win32 {

    public class Ini {

        public string PrivatePath { get; set; }

        /// <summary>
        /// A one-element char array holding '\0', used as the separator when splitting the
        /// NUL-separated lists that the section reads return.
        /// </summary>
        static char[] _backZero = new char[1];
        /// <summary>
        /// Entropy used for protection and unprotection whenever the caller passes none; the same
        /// entropy must be given on both sides for a value to decrypt.
        /// </summary>
        static byte[] _defaultAdditionalEntropyEntropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                                                     0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public Ini() { ; }

        public virtual string GetProfileString( string section, string entry, string def, string ini) {
            // Starts with a 256-char buffer, which the overload below grows as needed.
            return GetProfileString( section, entry, def, ini, 256);
        }
        public virtual string GetProfileString( string section, string entry, string def, string ini, int size) {
            // Sizes below 2 are rejected and sizes below 32 are raised to 32.
            if( size < 2)
                throw new ArgumentException( "size must be greater than 1");

            if( size < 32)
                size = 32;

            while( true) {
                StringBuilder temp = new StringBuilder( size + 16);
                // A result of size - 1 is taken to mean the value filled the buffer, so the size
                // doubles and the read repeats. A 300-char value read at 256 returns 255 and then
                // fits at 512. Once size passes 4096 the text is returned as read, so 8192 is the
                // largest buffer tried.
                if( Kernel.GetPrivateProfileString( section, entry, def, temp, size, buildIniPath( ini)) != size - 1 || size > 4096)
                    return temp.ToString();
                size *= 2;
            }
        }
        public virtual void WriteProfileString( string section, string entry, string val, string ini) {
            string fileName = buildIniPath( ini);
            Kernel.WritePrivateProfileString( section, entry, val, fileName);
        }

        public virtual int GetProfileInt( string section, string entry, int def, string ini) {
            return Kernel.GetPrivateProfileInt( section, entry, def, buildIniPath( ini));
        }
        public virtual bool GetProfileBoolean( string section, string entry, bool def, string ini) {
            int def2 = def ? 1 : 0;
            // Any nonzero number reads as true, matching the 1 and 0 written by the bool overload
            // of WriteProfileInt.
            return Kernel.GetPrivateProfileInt( section, entry, def2, buildIniPath( ini)) != 0;
        }

        public virtual ulong GetProfileULong( string section, string entry, ulong def, string ini) {
            // The default goes in as decimal text, so a missing entry parses back to def.
            string sVal = GetProfileString( section, entry, def.ToString(), ini).Trim().ToLower();

            ulong ulRetVal;
            int BASE = 10;	// good ole C++

            try {
                // Text that starts with 0x is parsed as hex, and Convert.ToUInt64 accepts the
                // prefix: "0x1f" gives 31. Text that fails to parse, is negative or is too large
                // for a ulong returns def.
                if( sVal.StartsWith( "0x"))
                    BASE = 16;
                ulRetVal = Convert.ToUInt64( sVal, BASE);
            }
            catch( Exception) {
                ulRetVal = def;
            }
            return ulRetVal;
        }
        public virtual void WriteProfileInt( string section, string entry, int val, string ini) {
            string sVal = val.ToString();
            WriteProfileString( section, entry, sVal, ini);
        }
        public virtual void WriteProfileInt( string section, string entry, bool val, string ini) {
            WriteProfileInt( section, entry, val ? 1 : 0, ini);
        }

        void writeProfileULong( string section, string entry, ulong val, int BASE, string ini) {
            string sVal;
            // Hex is written with a 0x prefix and at least eight digits, so 255 becomes
            // "0x000000FF". GetProfileULong lowercases this and reads it back as 255.
            if( BASE == 16)
                sVal = "0x" + val.ToString( "X8");
            else
                sVal = val.ToString();

            WriteProfileString( section, entry, sVal, ini);
        }
        public virtual void WriteProfileULong( string section, string entry, ulong val, bool hex, string ini) {
            writeProfileULong( section, entry, val, hex ? 16 : 10, ini);
        }
        public virtual void WriteProfileULong( string section, string entry, ulong val, string ini) {
            writeProfileULong( section, entry, val, 10, ini);
        }

        public virtual string[] ReadSections( string ini) {
            // Counts are in UTF-16 chars, so the unmanaged block is twice that many bytes.
            int byteCount = 2048;
            StringBuilder sb = new StringBuilder();

            string fileName = buildIniPath( ini);

            bool failed = true;
            while( failed) {
                IntPtr ptr = IntPtr.Zero;
                try {
                    ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem( byteCount * 2);
                    int bytesReturned = Kernel.GetPrivateProfileSectionNames( ptr, byteCount, fileName);
                    // A return of exactly byteCount - 2 is treated as a full buffer: the block is
                    // freed, the count doubles and the call repeats. Otherwise the chars are
                    // copied two bytes at a time into the builder.
                    if( bytesReturned != byteCount - 2) {      // -2 for double zero termination
                        failed = false;

                        for( int i = 0; i < bytesReturned - 1; i++)   // -1 for double zero termination
                            sb.Append( (char)System.Runtime.InteropServices.Marshal.ReadInt16( (IntPtr)((long)ptr + (i * 2))));
                    }
                    else
                        byteCount *= 2;
                }
                finally {
                    // The block is freed on every pass, including when the call or the copy
                    // throws.
                    if( IntPtr.Zero != ptr)
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem( ptr);
                }
            }

            // Empty entries are dropped, so a file with no sections gives an empty array.
            return sb.ToString().Split( _backZero, StringSplitOptions.RemoveEmptyEntries);
        }
        public virtual string[] ReadSection( string section, string ini) {
            int byteCount = 2048;
            StringBuilder sb = new StringBuilder();

            string fileName = buildIniPath( ini);

            bool failed = true;
            while( failed) {
                IntPtr ptr = IntPtr.Zero;
                try {
                    ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem( byteCount * 2);
                    int bytesReturned = Kernel.GetPrivateProfileSection( section, ptr, byteCount, fileName);
                    if( bytesReturned != byteCount - 2) {      // -2 for double zero termination
                        failed = false;

                        for( int i = 0; i < bytesReturned - 1; i++)   // -1 for double zero termination
                            sb.Append( (char)System.Runtime.InteropServices.Marshal.ReadInt16( (IntPtr)((long)ptr + (i * 2))));
                    }
                    else
                        byteCount *= 2;
                }
                finally {
                    if( IntPtr.Zero != ptr)
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem( ptr);
                }
            }

            string section_raw_data = sb.ToString();
            var list = new System.Collections.Generic.List<string>();
            // Each entry has the form key=value and only the text before the first '=' is kept, so
            // "Port=80" yields "Port"; an entry without '=' is kept whole.
            foreach( string entry in section_raw_data.Split( _backZero, StringSplitOptions.RemoveEmptyEntries)) {
                string key_only = entry.Split( new char[] { '=' })[ 0];
                list.Add( key_only);
            }
            return list.ToArray();
        }

        public virtual void RemoveSection( string section, string ini) {
            string fileName = buildIniPath( ini);
            // Passing null for the entry asks the Win32 profile API to delete the whole section.
            Kernel.WritePrivateProfileString( section, null, null, fileName);
        }

        public virtual string GetCryptedProfileString( string section, string entry, string def, string ini,
                                                       System.Security.Cryptography.DataProtectionScope scope = System.Security.Cryptography.DataProtectionScope.LocalMachine,
                                                       byte[] additionalEntropy = null) {
            string s = GetProfileString( section, entry, def, ini);
            // Null, empty or blank text comes back as read, without decryption.
            if( string.IsNullOrWhiteSpace( s)) return s;

            // A failed decryption yields null, so def is returned instead.
            return Uncrypt( s, scope, additionalEntropy) ?? def;
        }
        public virtual void WriteCryptedProfileString( string section, string entry, string val, string ini,
                                                       System.Security.Cryptography.DataProtectionScope scope = System.Security.Cryptography.DataProtectionScope.LocalMachine,
                                                       byte[] additionalEntropy = null) {
            // A null value is written as is, which the profile API treats as removing the entry.
            if( val == null) {
                WriteProfileString( section, entry, val, ini);
                return;
            }

            WriteProfileString( section, entry, Encrypt( val, scope, additionalEntropy), ini);
        }

        public virtual void RemoveEntry( string section, string entry, string ini) {
            string fileName = buildIniPath( ini);
            // A null value removes only this key.
            Kernel.WritePrivateProfileString( section, entry, null, fileName);
        }

        private string Uncrypt( string s, System.Security.Cryptography.DataProtectionScope scope = System.Security.Cryptography.DataProtectionScope.LocalMachine,
                                          byte[] additionalEntropy = null) {
            try {
                if( s == null) return s;

                if( additionalEntropy == null) additionalEntropy = _defaultAdditionalEntropyEntropy;

                // Only text whose first two chars are hex digits followed by '-', as in "3A-...",
                // is unprotected. Any other text is returned unchanged, so plain values written by
                // WriteProfileString still read back.
                if( s.Length >= 3 && s[ 2] == '-' && Uri.IsHexDigit( s[ 0]) && Uri.IsHexDigit( s[ 1]))
                    return ZalviRo.dordelix.Cryptography.Helper.Unprotect( s, System.Security.Cryptography.DataProtectionScope.LocalMachine, additionalEntropy);
                else
                    return s;
            } catch( Exception e) {
                // A failure comes back as null in place of the value, so callers get no text and
                // no exception.
                return null;
            }
        }
        private string Encrypt( string s, System.Security.Cryptography.DataProtectionScope scope = System.Security.Cryptography.DataProtectionScope.LocalMachine,
                                          byte[] additionalEntropy = null) {
            // Blank values are stored unencrypted, and GetCryptedProfileString returns them as
            // blank.
            if( string.IsNullOrWhiteSpace( s)) return s;

            if( additionalEntropy == null) additionalEntropy = _defaultAdditionalEntropyEntropy;

            return ZalviRo.dordelix.Cryptography.Helper.Protect( s, scope, additionalEntropy);
        }

        // if already rooted, leave alone
        // else, concatinate with 'private_path' if not null
        protected string buildIniPath( string ini) {
            // With PrivatePath "cfg", "app.ini" becomes "cfg\app.ini". A relative name that is
            // left as is gets looked up by the Win32 profile functions in the Windows directory.
            if( Path.IsPathRooted( ini))
                return ini;

            if( null == PrivatePath)
                return ini;

            return Path.Combine( PrivatePath, ini);
        }
    }
}
