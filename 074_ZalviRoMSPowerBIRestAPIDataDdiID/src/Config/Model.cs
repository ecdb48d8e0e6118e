/*
 * Holds the editable DDI settings for one named configuration on top of an IDdi.Config loaded at
 * construction, and announces each change through ModelEventsHandler. Most properties pass
 * straight through to the config object and raise one event per assignment. The proxy is kept as a
 * UriBuilder whose setter mirrors it into config.StoredWebProxyDefinition and remembers the last
 * address and port. The ProxyAddress and ProxyPort setters call each other so host and port stay
 * consistent. Changes reach storage only when SaveConfig writes the config back under the same
 * name.
 */
using System;
using ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi;
using ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Interfaces;

namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.UI.Config
{
    internal class Model : IModel, IModelRO
    {
        private string configurationName;

        private UriBuilder _currentProxyUriBuilderPRIVATE;
        /// <summary>
        /// Every assignment goes through this setter, which keeps config.StoredWebProxyDefinition
        /// in step: null stores an empty string, otherwise the full URI text is stored and also
        /// copied into the last-known address and port.
        /// </summary>
        private UriBuilder _currentProxyUriBuilder
        {
            get => _currentProxyUriBuilderPRIVATE;
            set
            {
                _currentProxyUriBuilderPRIVATE = value;
                if (_currentProxyUriBuilderPRIVATE == null)
                {
                    config.StoredWebProxyDefinition = string.Empty;
                }
                else
                {
                    // keep the working values for redundancy
                    config.StoredWebProxyDefinition = _currentProxyUriBuilderPRIVATE.ToString();
                    _lastKnownProxyAddress = _currentProxyUriBuilder.ToString();
                    _lastKnownProxyPort = _currentProxyUriBuilder.Port;
                }
            }
        }
        /// <summary>
        /// Fallbacks reported while no builder exists; the port starts at 80, and ProxyPort's
        /// setter can change it while the builder is null.
        /// </summary>
        private string _lastKnownProxyAddress = string.Empty;
        private Int32 _lastKnownProxyPort = 80;

        /// <summary>
        /// Raised synchronously inside the setters after the new value is stored, so handlers read
        /// the new value.
        /// </summary>
        public event ModelEventsHandlerDelegate ModelEventsHandler;

        public Model(string configurationName)
        {
            this.configurationName = configurationName;
            // config must exist before the next line, because assigning _currentProxyUriBuilder
            // writes to it.
            this.config = new IDdi.Config(configurationName);
            // A stored definition that fails to parse leaves no builder, and the setter then
            // overwrites the stored definition with an empty string.
            UpdateWebProxyInfo(config.StoredWebProxyDefinition);
        }

        private void UpdateWebProxyInfo(string uriStr)
        {
            // an empty string generates an error, and is how this field is blanked so we want
            // it to fail with the error return and do nothing.
            UriBuilder inProgressBuilder;
            try
            {
                inProgressBuilder = new UriBuilder(uriStr);
            }
            catch (Exception ex)
            {
                inProgressBuilder = null;
            }
            _currentProxyUriBuilder = inProgressBuilder;
        }



        //-------------------------------------------------------------
        #region IModel interface
        //--------------------------------------------
        public string ConfigurationName
        {
            get => configurationName;
        }

        //--------------------------------------------
        public string TenantId
        {
            get => this.config.TenantId;
            set
            {
                this.config.TenantId = value;
                if (ModelEventsHandler != null)
                {
                    ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.TenantIdChanged));
                }
            }
        }

        //--------------------------------------------
        public string ClientId
        {
            get => this.config.ClientId;
            set
            {
                this.config.ClientId = value;
                if (ModelEventsHandler != null)
                {
                    ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ClientIdChanged));
                }
            }
        }

        //--------------------------------------------
        public string ClientSecret
        {
            get => this.config.ClientSecret;
            set
            {
                this.config.ClientSecret = value;
                if (ModelEventsHandler != null)
                {
                    ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ClientSecretChanged));
                }
            }
        }

        //--------------------------------------------
        public string RedirectUri
        {
            get => this.config.RedirectUri;
            set
            {
                this.config.RedirectUri = value;
                if (ModelEventsHandler != null)
                {
                    ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.RedirectUriChanged));
                }
            }
        }

        //--------------------------------------------
        public Boolean ProxyEnabled
        {
            get => this.config.WebProxyEnabled;
            set
            {
                this.config.WebProxyEnabled = value;
                if (ModelEventsHandler != null)
                {
                    ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ProxyEnabledChanged));
                }
            }
        }

        //--------------------------------------------
        public string ProxyAddress
        {
            get
            {
                // With no builder this returns the remembered full URI text; with one it returns
                // only the host, so a builder with host myproxy and port 8080 yields myproxy.
                if (_currentProxyUriBuilder == null)
                {
                    return _lastKnownProxyAddress;
                }
                else {
                    return _currentProxyUriBuilder.Host;
                }
               
            }
            set
            {
                // The previous URI text is captured before clearing, so ProxyAddressRemoved fires
                // only when a proxy was actually set.
                string lastUri = _currentProxyUriBuilder == null ? string.Empty : _currentProxyUriBuilder.ToString();
                string inStr = value.Trim();

                if (string.Empty == inStr)
                {
                    // that clears it out
                    _currentProxyUriBuilder = null;
                    // only update if needed
                    if (lastUri != string.Empty)
                    {
                        if (ModelEventsHandler != null)
                        {
                            ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ProxyAddressRemoved));
                        }
                    }
                    return;
                }

                if (!inStr.Contains("://"))
                {
                    inStr = "http://" + inStr;
                }

                // select which to use 
                if (_currentProxyUriBuilder == null || inStr != _currentProxyUriBuilder.Host)
                {
                    string lastScheme, lastHost;
                    Int32 lastPort;
                    if (_currentProxyUriBuilder == null)
                    {
                        lastScheme = string.Empty;
                        lastHost = string.Empty;
                        lastPort = 0;
                    }
                    else {
                        lastScheme = _currentProxyUriBuilder.Scheme;
                        lastHost = _currentProxyUriBuilder.Host;
                        lastPort = _currentProxyUriBuilder.Port;
                    }

                    UriBuilder inProgressBuilder;
                    try
                    {
                        inProgressBuilder = new UriBuilder(inStr);
                    }
                    catch (Exception ex)
                    {
                        // An address the parser rejects leaves the current proxy as it was.
                        return;
                    }
                                       
                    // Assigning the builder stores its text in config; the ProxyPort assignment
                    // that follows sees the same port and returns without further events.
                    _currentProxyUriBuilder = inProgressBuilder;


                    if (ModelEventsHandler != null)
                    {
                        ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ProxyAddressChanged));
                        // lastPort is 0 when no proxy existed before, so the first address set
                        // with a listener present also reports a port change.
                        if (lastPort != _currentProxyUriBuilder.Port)
                        {
                            ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ProxyPortChanged));
                        }
                    }

                    //  regardless of whether there was a change, ensure that the port is reflected
                    this.ProxyPort = _currentProxyUriBuilder.Port;
                }
            }
        }

        //--------------------------------------------
        public Int32 ProxyPort
        {
            get => _currentProxyUriBuilder == null ? _lastKnownProxyPort : _currentProxyUriBuilder.Port;
            set
            {
                // Without a builder the port is only remembered: no builder is created, no event
                // is raised, and ProxyPort reads this value back until an address is set.
                if (_currentProxyUriBuilder == null)
                {
                    _lastKnownProxyPort = value;
                    return;
                }

                string lastScheme = _currentProxyUriBuilder.Scheme;
                string lastHost = _currentProxyUriBuilder.Host;
                Int32 lastPort = _currentProxyUriBuilder.Port;
                // A copy is edited, so the stored builder changes only through the persisting
                // setter; an unchanged port assigns nothing and raises no event.
                UriBuilder inProgressBuilder = new UriBuilder(_currentProxyUriBuilder.Uri);

                // only push change for work
                inProgressBuilder.Port = value;
                if (value != lastPort)
                {
                    inProgressBuilder.Port = value;
                    _currentProxyUriBuilder = inProgressBuilder;

                    if (ModelEventsHandler != null)
                    {
                        ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ProxyPortChanged));
                        ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ProxyAddressChanged));
                    }

                    // Feeds the full URI text back through ProxyAddress; it reparses to the same
                    // port, so the nested ProxyPort call stops at the equality check and
                    // ProxyAddressChanged is raised a second time.
                    ProxyAddress = GetProxyUri();
                }
            }
        }
        /// <summary>
        /// Returns the complete URI, including scheme and port, unlike ProxyAddress which gives
        /// only the host; without a builder it falls back to the last-known text.
        /// </summary>
        public string GetProxyUri()
        {
            if (_currentProxyUriBuilder == null)
            {
                return _lastKnownProxyAddress;
            }
            return _currentProxyUriBuilder.ToString();
        }

        //--------------------------------------------
        public string DVWebSiteHostNameOrIpAddress
        {
            get => this.config.DVWebSiteHostNameOrIpAddress;
            set
            {
                this.config.DVWebSiteHostNameOrIpAddress = value;
                if (ModelEventsHandler != null)
                {
                    ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.DVWebSiteHostNameOrIpAddressChanged));
                }
            }
        }

        //--------------------------------------------
        public void SaveConfig()
        {
            // ConfigSaved is raised only after WriteConfig returns, so an exception there skips
            // the event.
            this.config.WriteConfig(this.configurationName);
            if (ModelEventsHandler != null)
            {
                ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ConfigSaved));
            }
        }

        /// <summary>
        /// TenantId, ClientId, ClientSecret, RedirectUri, ProxyEnabled and
        /// DVWebSiteHostNameOrIpAddress read and write this directly; proxy address and port reach
        /// it only through StoredWebProxyDefinition.
        /// </summary>
        private  IDdi.Config config;

        #endregion
    }

}
