using System;
using System.Data;
using System.Security;

namespace ZalviRo.DVWeb.Google.BigQuery.Interfaces
{
    /// <summary>
    /// What the web portal asks of BigQuery sign-in: the consent address for a client id, a refresh
    /// token for the code the user brings back, and the projects a refresh token reaches.
    /// </summary>
    public interface IRefreshTokenHelper
    {
        Uri GetAuthorizationRequestUrlFromClientID(string clientId);
        SecureString GenerateRefreshToken(string clientId, SecureString secret, string code);
        DataTable GetProjects(string clientId, SecureString secret, SecureString refreshToken);
    }

    /// <summary>
    /// The BigQuery connection settings the web portal reads from a driver configuration.
    /// </summary>
    public interface IDdiBQConfigHelper
    {
        string ProjectId { get; set; }
        string ClientId { get; set; }
        SecureString ClientSecret { get; set; }
    }
}
