/*
 * Loads the application's X.509 certificate from a file, using the stored password.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using ZalviRo.Google.BigQuery.InfraStructure;
using Google.Apis.Services;
using System.Security;

namespace ZalviRo.Google.InfraStructure
{
    internal class X509CertificateProvider : IX509CertificateProvider
    {
        private string certificatePath;
        private SecureString password;
        public X509CertificateProvider(string certificatePath, SecureString password)
        {
            this.certificatePath = certificatePath;
            this.password = password;
        }
        public X509Certificate2 GetCertificate()
        {
            // Environment variables in the path, such as %APPDATA%, are expanded first. The key is
            // marked exportable, and a new certificate object is created on every call.
            return  new X509Certificate2(System.Environment.ExpandEnvironmentVariables(certificatePath), password, X509KeyStorageFlags.Exportable);
        }
    }
}
