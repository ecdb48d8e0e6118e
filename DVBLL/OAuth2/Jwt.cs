using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Jose;
using Newtonsoft.Json.Linq;

namespace DVBLL.OAuth2.Jwt
{
    /// <summary>The public keys that sign the identity provider's ID tokens.</summary>
    public static class CertificateUtilities
    {
        /// <summary>
        /// The RSA keys (modulus and exponent) at location: the provider's JWKS (its certs URL, or a
        /// file holding that JSON), or an X.509 certificate file.
        /// </summary>
        public static IList<RSAParameters> LoadAndPrepareModulusAndExponentFromCertsLocation(string location)
        {
            if (string.IsNullOrEmpty(location))
                throw new ArgumentException("no location of the identity provider's certificates (oauth2_jwtCertificateFilePath)");

            string text;
            if (location.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || location.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                using (var web = new WebClient())
                    text = web.DownloadString(location);
            }
            else
            {
                text = File.ReadAllText(location);
                if (!text.TrimStart().StartsWith("{"))
                    return new[] { new X509Certificate2(location).GetRSAPublicKey().ExportParameters(false) };
            }

            return JObject.Parse(text)["keys"]
                .Where(key => (string)key["kty"] == "RSA")
                .Select(key => new RSAParameters
                {
                    Modulus = Base64Url.Decode((string)key["n"]),
                    Exponent = Base64Url.Decode((string)key["e"])
                })
                .ToList();
        }
    }

    public static class JwtExtensions
    {
        /// <summary>The signing algorithm the token's header names.</summary>
        public static JwsAlgorithm GetAlgorithm(this string token)
        {
            return (JwsAlgorithm)Enum.Parse(typeof(JwsAlgorithm), (string)JWT.Headers(token)["alg"], true);
        }

        /// <summary>The token's payload (JSON) once one of the keys verifies its signature; else it throws.</summary>
        public static string ValidateAndGetPayload(this string token, JwsAlgorithm algorithm, IList<RSAParameters> certificates)
        {
            Exception last = null;
            foreach (var parameters in certificates)
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(parameters);
                    try
                    {
                        return JWT.Decode(token, rsa, algorithm);
                    }
                    catch (IntegrityException ex)
                    {
                        last = ex;
                    }
                }
            }
            throw new InvalidOperationException("The ID token's signature is not valid", last);
        }
    }
}
