/*
 * Cleans up values coming from the configuration editor and hands them to the IModel it wraps:
 * strings are trimmed, and ClientId and RedirectUri fall back to fixed defaults when left blank.
 * Most setters write to the model only when the value differs, so the model raises its change
 * event only on real edits. SetClientSecret and SetRedirectUri write on every call. Nothing is
 * persisted until SaveConfig is called.
 */
using ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Interfaces;
namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.UI.Config
{
    internal class Controller : IController
    {
        private IModel model;
        public Controller(IModel model)
        {
            this.model = model;
        }

        public object SaveConfig()
        {
            model.SaveConfig();
            return null;
        }

        public object SetTenantId(string s)
        {
            // Trim runs first, so s must not be null, and the comparison below sees the trimmed
            // text; " abc " and "abc" count as the same tenant.
            s = s.Trim();

            if (s != model.TenantId)
            {
                model.TenantId = s;
            }

            return s;
        }
            
        public object SetClientId(string s)
        {
            s = s.Trim();

            if (s != model.ClientId)
            {
                // The default is chosen only inside the change branch: blank input replaces a
                // non-empty stored id with the fixed text, but if the model already holds an empty
                // id, blank input compares equal and is returned as an empty string.
                if (string.IsNullOrWhiteSpace(s))
                {
                    s = "YOUR_CLIENT_ID";
                }
                model.ClientId = s;
            }

            return s;
        }

        public object SetClientSecret(string s)
        {
            s = s.Trim();

            // There is no comparison here, so each call raises ClientSecretChanged.
            model.ClientSecret = s;

            return s;
        }

        public object SetRedirectUri(string s)
        {
            s = s.Trim();
            if (string.IsNullOrWhiteSpace(s))
            {
                s = "https://login.live.com/oauth20_desktop.srf";
            }

            model.RedirectUri = s;

            return null;
        }

        public object SetProxyAddress(string s)
        {
            s = s.Trim();

            if (s != model.ProxyAddress)
            {
                model.ProxyAddress = s;
            }

            return null;
        }

        public object SetProxyPort(int n)
        {
            if (n != model.ProxyPort)
            {
                model.ProxyPort = n;
            }

            return null;
        }

        public object SetProxyEnabled(bool b)
        {
            if (b != model.ProxyEnabled)
            {
                model.ProxyEnabled = b;
            }

            return null;
        }

        public object SetDVWebSiteHostNameOrIpAddress(string s)
        {
            s = s.Trim();

            if (s != model.DVWebSiteHostNameOrIpAddress)
            {
                model.DVWebSiteHostNameOrIpAddress = s;
            }

            return null;
        }
    }
}
