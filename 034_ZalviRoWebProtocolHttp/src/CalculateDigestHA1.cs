/*
 * Computes the digest HA1 with the configured PasswordProvider through
 * CalculateDigestResponse.CalculateHA1, throws when no provider is set, and keeps the last result
 * in HA1.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http
{
    [ComVisible(true)]
    [Guid("49FCE88D-09BB-47f0-AE0F-379AC762BB59")]
    public class CalculateDigestHA1 : ICalculateDigestHA1
    {
        public IProvidePassword PasswordProvider { get; set; }

        public string GetHA1(IContextProps iContextProps, string username, string realm, string charset)
        {
            if (PasswordProvider == null)
            {
                throw new ArgumentNullException("PasswordProvider must be defined in this implementation.");
            }
            // The encoding is chosen from the context, user, password and charset before hashing.
            HA1 = CalculateDigestResponse.CalculateHA1(iContextProps, PasswordProvider, username, realm, charset);
            return HA1;
        }

        public string HA1 { get; set; }

    }
}
