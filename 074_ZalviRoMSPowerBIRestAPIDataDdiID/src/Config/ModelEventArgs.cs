/*
 * Carries one EventTypeEnum value telling Model listeners which setting changed or that the
 * configuration was saved.
 */
namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.UI.Config
{
    internal class ModelEventArgs
    {
        /// <summary>
        /// After Zero the values run 1 to 9 in order; ConfigSaved is set apart at 10000.
        /// </summary>
        public enum EventTypeEnum
        {
            Zero=0,
            ClientIdChanged,
            RedirectUriChanged,
            ProxyEnabledChanged,
            ProxyAddressChanged,
            ProxyAddressRemoved,
            ProxyPortChanged,
            DVWebSiteHostNameOrIpAddressChanged,
            ClientSecretChanged,
            TenantIdChanged,
            // last item
            ConfigSaved = 10000,
        }

        public ModelEventArgs()
        { }

        public ModelEventArgs(EventTypeEnum eventType)
        {
            this.EventType = eventType;
        }


        public EventTypeEnum EventType { get; set; }
    }
}
