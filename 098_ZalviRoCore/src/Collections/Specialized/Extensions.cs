/*
 * Adds typed read and write helpers to NameValueCollection. Getters look up a key and return the
 * caller's default when the lookup yields null; otherwise they convert the string through string
 * extension methods. Setters and the AddIfNotNull overloads store values as strings.
 */
using System.Collections.Specialized;
using System.Security;
using ZalviRo.Core.Strings;

namespace ZalviRo.Core.Collections.Specialized
{
    public static class Extensions
    {
        /// <summary>
        /// Sets the configuration setting value. It overrides the value of existing configuration key, if found. If not found it creates a new key for the setting and sets it's value.
        /// </summary>
        public static void SetSetting( this NameValueCollection nvc, string key, object value )
        {
            // The indexer returns null for a missing key, so that case goes through Add. Otherwise
            // the indexer setter replaces every value stored under the key.
            string val = nvc[ key ];
            if ( val == null )
                nvc.Add( key, value == null ? null : value.ToString() );
            else
                nvc[ key ] = value == null ? null : value.ToString();
        }

        public static bool GetBool( this NameValueCollection nvc, string key, bool defaultVal = false )
        {
            string val = nvc[ key ];

            // Only a null lookup returns defaultVal directly. A present string is handed to
            // ToBoolean together with defaultVal.
            return val != null ? val.ToBoolean( defaultVal, true ) : defaultVal;
        }

        public static int GetInt( this NameValueCollection nvc, string key, int defaultVal = 0 )
        {
            string val = nvc[ key ];
            return val != null ? val.ToInteger( defaultVal, true ) : defaultVal;
        }

        public static string GetString( this NameValueCollection nvc, string key, string defaultVal = "" )
        {
            string val = nvc[ key ];
            // An empty string stored under the key is returned as is and is not replaced by
            // defaultVal.
            return val != null ? val.ToString() : defaultVal;
        }

        public static SecureString GetSecureString( this NameValueCollection nvc, string key, SecureString defaultVal = null, bool wipe = false )
        {
            string val = nvc[ key ];
            // The finally block runs after the conversion, so when wipe is true the plain string
            // read from the collection is passed to Wipe even if ToSecureString throws.
            try
            {
                return val != null ? val.ToSecureString( wipe ) : defaultVal;
            }
            finally
            {
                if ( wipe && val != null )
                    val.Wipe( WipeBehavior.Zero );
            }
        }

        public static NameValueCollection AddIfNotNull( this NameValueCollection nvc, string name, string value )
        {
            if ( value != null )
                nvc.Add( name, value );
            // Returns the same collection so several adds can be chained.
            return nvc;
        }

        public static NameValueCollection AddIfNotNull( this NameValueCollection nvc, string name, System.Security.SecureString value )
        {
            // The collection holds plain strings, so the secure value is converted with
            // ToNonSecureString before it is added.
            if ( value != null )
                nvc.Add( name, value.ToNonSecureString() );
            return nvc;
        }
    }
}
