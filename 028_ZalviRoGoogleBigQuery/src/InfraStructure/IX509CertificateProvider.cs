/*
 * Contract for a source that supplies an X509Certificate2 certificate on request.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security;

namespace ZalviRo.Google.BigQuery.InfraStructure
{
    public interface IX509CertificateProvider
    {
        X509Certificate2 GetCertificate();
    }
}
