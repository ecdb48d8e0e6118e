/*
 * Packs an authentication protocol and a user name into one string guarded by a check value, and
 * unpacks it again. BuildParameter and CrackParameter both use the \x0001 character as separator
 * and Plus1 as the check.
 */
using System;
using ZalviRo.Security.Cryptography;

namespace ZalviRo.Driver.WCF
{
    public class MyAuthHelper
    {
        public static string protocol2String( protocol p )
        {
            switch( p )
            {
                case MyAuthHelper.protocol.DDI:
                    return "DDI";
                case MyAuthHelper.protocol.RADIUS:
                    return "RADIUS";
                case MyAuthHelper.protocol.NT:
                    return "NT";
                default:
                    return "UNKNOWN";
            }
        }

        /// <summary>
        /// Exact, case-sensitive inverse of protocol2String; null, "ddi" or "UNKNOWN" all give
        /// protocol.unknown.
        /// </summary>
        public static MyAuthHelper.protocol String2protocol( string s )
        {
            if( s == "DDI" )
                return MyAuthHelper.protocol.DDI;

            if( s == "RADIUS" )
                return MyAuthHelper.protocol.RADIUS;

            if( s == "NT" )
                return MyAuthHelper.protocol.NT;

            return MyAuthHelper.protocol.unknown;
        }

        public static string Plus1( string s )
        {
            string plus1 = string.Empty;
            for (int i = 0; i < s.Length; i++)
            {
                plus1 += ((char)(s[i] + 1)).ToString();
            }
            return plus1;
        }

        /// <summary>
        /// Example: (DDI, "ab") gives "DDI\x0001ab", then appends \x0001 and "EEJ\x0002bc"; the
        /// shifted separator no longer splits.
        /// </summary>
        public static string BuildParameter( protocol Protocol, string User )
        {
            string p = protocol2String( Protocol );
            p = p + "\x0001" + User;
            p = p + "\x0001" + Plus1( p );
            return p;
        }

        /// <summary>
        /// Returns false, with unknown and empty outputs, unless there are exactly three fields and
        /// the check matches; a user containing \x0001 never round-trips, and null Parameter
        /// throws.
        /// </summary>
        public static bool CrackParameter( string Parameter, out protocol Protocol, out string User )
        {
            bool cracked = false;
            Protocol = MyAuthHelper.protocol.unknown;
            User = string.Empty;
            string[] p = Parameter.Split( new char[] { '\x0001' } );
            if( p.Length == 3 )
            {
                string srcProtocol = p[0];
                string srcUser = p[1];
                string srcPlus1 = p[2];
                if ( Plus1(srcProtocol + "\x0001" + srcUser) == srcPlus1 )
                {
                    Protocol = MyAuthHelper.String2protocol( srcProtocol );
                    User = srcUser;
                    cracked = true;
                }
            }
            return cracked;
        }

        public enum protocol
        {
            unknown		= 0,
            DDI			= 1,
            RADIUS		= 2,
            NT			= 3
        }
    }
}
