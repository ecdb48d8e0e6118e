using System.Security.Cryptography.X509Certificates;

namespace ZalviRo.Google.InfraStructure
{
    /// <summary>
    /// Provides the certificate used to authenticate the application
    /// </summary>
    public interface IX509CertificateProvider
    {
        /// <summary>
        /// The implementation shown builds a new instance on every call, so the caller owns and
        /// disposes it.
        /// </summary>
        X509Certificate2 GetCertificate();
    }
}
