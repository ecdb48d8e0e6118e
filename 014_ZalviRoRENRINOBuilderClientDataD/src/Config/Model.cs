/*
 * Wraps one named configuration and exposes its project map, two caching feature flags and an
 * impersonation switch. Each setter writes to the configuration and then raises ModelEventsHandler
 * with a type that says what changed. SaveConfig writes the configuration back under the same name
 * and then raises ConfigSaved. When no handler is subscribed, the null checks skip the
 * notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Config;

using ZalviRo.Data.Ddi.IDdi;
using ZalviRo.TabularData;
using ZalviRo.TabularData.Ddi.IDdi;
using ZalviRo.TabularData.Caching.Provider;

namespace ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI.Config
{
    delegate void ModelEventsHandlerDelegate(Object sender, ModelEventArgs args);

    class Model : IModel, IModelRO
    {
        private String _configurationName;
        private ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.Config _config;

        #region IModelRO Members

        public String ConfigurationName { get { return _configurationName; } }

        /// <summary>
        /// The setter replaces the provider's map and then notifies listeners, so callers must
        /// assign the map back for their edits to be announced.
        /// </summary>
        public IDictionary<String, String> Projects
        {
            get
            {
                return _config.ProviderConfiguration.Projects;
            }

            set
            {
                _config.ProviderConfiguration.Projects = value;

                if (ModelEventsHandler != null)
                    ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ProjectsChanged));
            }
        }

        public Boolean EnableIndexingSupport
        {
            get
            {
                // Tests a single bit of the caching flag set; the other feature bits do not affect
                // the result.
                return _config.CachingFeatures.HasFlag(CachingFeatures.Indexes);
            }

            set
            {
                if (value)
                {
                    // OR sets the Indexes bit, and AND with its complement clears it; every other
                    // feature bit keeps its value.
                    _config.CachingFeatures |= CachingFeatures.Indexes;
                }
                else
                {
                    _config.CachingFeatures &= ~CachingFeatures.Indexes;
                }

                if (ModelEventsHandler != null)
                    ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.EnableIndexingSupportChanged));
            }
        }

        public Boolean EnableSynonymsSupport
        {
            get
            {
                return _config.CachingFeatures.HasFlag(CachingFeatures.Synonyms);
            }

            set
            {
                if (value)
                {
                    // Uses the same bit handling as indexing, applied to the Synonyms bit.
                    _config.CachingFeatures |= CachingFeatures.Synonyms;
                }
                else
                {
                    _config.CachingFeatures &= ~CachingFeatures.Synonyms;
                }

                if (ModelEventsHandler != null)
                    ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.EnableSynonymsSupportChanged));
            }
        }

        public Boolean DisableAutomaticImpersonationAccordingToCurrentUser
        {
            get
            {
                return _config.DisableAutomaticImpersonationAccordingToCurrentUser;
            }

            set
            {
                _config.DisableAutomaticImpersonationAccordingToCurrentUser = value;

                if (ModelEventsHandler != null)
                    ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.DisableAutomaticImpersonationAccordingToCurrentUserChanged));
            }
        }

        public void SaveConfig()
        {
            // Saves under the name given at construction. The event is raised only after the write
            // returns, so a write that throws raises nothing.
            _config.WriteConfig(_configurationName);

            if (ModelEventsHandler != null)
                ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ConfigSaved));
        }

        public event ModelEventsHandlerDelegate ModelEventsHandler;
        #endregion

        /// <summary>
        /// The same name is stored for SaveConfig and used to build the configuration object, so
        /// both refer to the same configuration.
        /// </summary>
        public Model(String configurationName)
        {
            _configurationName = configurationName;
            _config = new ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.Config(configurationName);
        }
    }
}
