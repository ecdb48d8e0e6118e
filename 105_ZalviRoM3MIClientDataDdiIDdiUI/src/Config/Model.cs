/*
 * Exposes the settings of one named configuration as properties that read and write the loaded
 * config object. Each setter stores its value and then raises ModelEventsHandler with an event
 * type naming the property. SaveConfig writes the whole configuration back under the same name and
 * raises ConfigSaved. The setters do not check whether a value actually changed, so they raise the
 * event on every call.
 */
using System;
using System.Security.Permissions;
using ZalviRo.TabularData;
using ZalviRo.TabularData.Caching.Provider;
using ZalviRo.M3.MI.Client.Data.Ddi.IDdi;
using ZalviRo.M3.MI.TabularData.Provider;
using ZalviRo.M3.MI.TabularData.Provider.Config;

namespace ZalviRo.M3.MI.Client.Data.Ddi.IDdi.UI.Config
{
    internal delegate void ModelEventsHandlerDelegate(Object sender, ModelEventArgs e);
    internal class Model : IModel, IModelRO
    {
        private string _configurationName;
        /// <summary>
        /// Loaded in the constructor from the configuration name. Every property reads and writes
        /// this object, and nothing is persisted until SaveConfig runs.
        /// </summary>
        private ZalviRo.M3.MI.Client.Data.Ddi.IDdi.Config _config = null;

        public event ModelEventsHandlerDelegate ModelEventsHandler;

        public Model(String configurationName)
        {
            _configurationName = configurationName;
            _config = new ZalviRo.M3.MI.Client.Data.Ddi.IDdi.Config(configurationName);
        }

        public String ConfigurationName { get { return _configurationName; } }

        /// <summary>
        /// Host, Port and Key live on the provider configuration nested inside the config. The
        /// remaining settings sit on the config itself.
        /// </summary>
        public string Host
        {
            get
            {
                return _config.ProviderConfiguration.Host;
            }
            set
            {
                _config.ProviderConfiguration.Host = value;

                // The handler runs synchronously after the value is stored, so listeners reading
                // Host see the new value. It fires on every set, including one that stores the
                // same value.
                if (ModelEventsHandler != null) { ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.HostChanged)); }
            }
        }

        public int Port
        {
            get
            {
                return _config.ProviderConfiguration.Port;
            }
            set
            {
                _config.ProviderConfiguration.Port = value;

                if (ModelEventsHandler != null) { ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.PortChanged)); }
            }
        }

        public string Key
        {
            get
            {
                return _config.ProviderConfiguration.Key;
            }
            set
            {
                _config.ProviderConfiguration.Key = value;

                if (ModelEventsHandler != null) { ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.KeyChanged)); }
            }
        }

        public string TransactionFilter
        {
            get
            {
                return this._config.TransactionFilter;
            }
            set
            {
                this._config.TransactionFilter = value;

                if (ModelEventsHandler != null) { ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.TransactionFilterChanged)); }
            }
        }

        public Boolean DisableConnectionCache
        {
            get
            {
                return this._config.DisableConnectionCache;
            }
            set
            {
                this._config.DisableConnectionCache = value;

                if (ModelEventsHandler != null) { ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.DisableConnectionCacheChanged)); }
            }
        }

        /// <summary>
        /// Indexing support is the Indexes bit of CachingFeatures. Setting or clearing it
        /// leaves the other feature bits as they are.
        /// </summary>
        public Boolean EnableIndexingSupport
        {
            get
            {
                return this._config.CachingFeatures.HasFlag(CachingFeatures.Indexes);
            }
            set
            {
                if (value)
                {
                    this._config.CachingFeatures |= CachingFeatures.Indexes;
                }
                else
                {
                    this._config.CachingFeatures &= ~CachingFeatures.Indexes;
                }

                // Raised even when the Indexes bit was already in the requested state.
                if (ModelEventsHandler != null) { ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.EnableIndexingSupportChanged)); }
            }
        }

        /// <summary>
        /// Synonym support is the Synonyms bit of CachingFeatures, toggled the same way
        /// without touching other bits.
        /// </summary>
        public Boolean EnableSynonymsSupport
        {
            get
            {
                return this._config.CachingFeatures.HasFlag(CachingFeatures.Synonyms);
            }
            set
            {
                if (value)
                {
                    this._config.CachingFeatures |= CachingFeatures.Synonyms;
                }
                else
                {
                    this._config.CachingFeatures &= ~CachingFeatures.Synonyms;
                }

                if (ModelEventsHandler != null) { ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.EnableSynonymsSupportChanged)); }
            }
        }

        /// <summary>
        /// Writes under the name given to the constructor, then raises ConfigSaved. If WriteConfig
        /// throws, the event is not raised.
        /// </summary>
        public void SaveConfig()
        {
            this._config.WriteConfig(this._configurationName);

            if (ModelEventsHandler != null) { ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ConfigSaved)); }
        }

    }

    /// <summary>
    /// Carries only the event type. It does not derive from EventArgs and holds no new value, so
    /// listeners read the current value back from the model.
    /// </summary>
    internal class ModelEventArgs
    {
        public enum EventTypeEnum
        {
            /// <summary>
            /// Zero is what the parameterless constructor leaves in EventType, because that
            /// constructor assigns nothing.
            /// </summary>
            Zero = 0,
            HostChanged = 1,
            PortChanged = 2,
            KeyChanged = 3,
            TransactionFilterChanged = 4,
            DisableConnectionCacheChanged = 5,
            EnableIndexingSupportChanged = 6,
            EnableSynonymsSupportChanged = 7,
            /// <summary>
            /// ConfigSaved is numbered apart from the per-property change types.
            /// </summary>
            ConfigSaved = 10000
        };

        public ModelEventArgs()
        {
        }

        public ModelEventArgs(EventTypeEnum eventType)
        {
            this.EventType = eventType;
        }

        public EventTypeEnum EventType { get; set; }
    }
}
