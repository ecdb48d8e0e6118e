/*
 * Carries a device code, a user code and a verification URL as three settable strings.
 */
namespace ZalviRo.OAuth2.Client.TokensManager
{
    public class DeviceLoginFlowData
    {
        #region Public Properties

        public string DeviceCode { get; set; }

        public string UserCode { get; set; }

        public string VerificationUrl { get; set; }

        #endregion
    }
}
