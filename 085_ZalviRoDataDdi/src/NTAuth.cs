using System;

namespace ZalviRo.Data.Ddi
{
    /// <summary>
    /// The externally authenticated user handed to a driver by SetInfo(20600):
    /// "protocol\x0001user\x0001check", where check is "protocol\x0001user" with each character moved
    /// up by one.
    /// </summary>
    public static class NTAuth
    {
        public enum protocol
        {
            unknown = 0,
            DDI = 1,
            RADIUS = 2,
            NT = 3
        }

        public static string BuildParameter(protocol Protocol, string User)
        {
            string p = Protocol.ToString() + "\x0001" + User;
            return p + "\x0001" + Plus1(p);
        }

        /// <summary>
        /// Splits a parameter built by BuildParameter; false when it is malformed or its check fails.
        /// </summary>
        public static bool CrackParameter(string Parameter, out protocol Protocol, out string User)
        {
            Protocol = protocol.unknown;
            User = string.Empty;
            string[] p = Parameter.Split('\x0001');
            if (p.Length != 3 || Plus1(p[0] + "\x0001" + p[1]) != p[2])
                return false;
            if (!Enum.TryParse(p[0], false, out Protocol) || !Enum.IsDefined(typeof(protocol), Protocol))
                Protocol = protocol.unknown;
            User = p[1];
            return true;
        }

        private static string Plus1(string s)
        {
            var chars = s.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)(chars[i] + 1);
            return new string(chars);
        }
    }
}
