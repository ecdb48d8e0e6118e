/*
 * Exposes a Config object as the configuration UI's model. Every property reads and writes
 * straight through to that Config, and each setter then raises ModelEventsHandler with a matching
 * ModelEventArgs type. Events fire after the value is stored and even when it is unchanged, so any
 * change check has to happen before the setter is called. Nothing is persisted until SaveConfig
 * writes the Config under the configuration name and raises ConfigSaved.
 */
using System;
using System.Collections.Generic;
using System.Security;
using ZalviRo.Google.BigQuery.Schema;
using ZalviRo.dordelix.Strings;
using ZalviRo.dordelix.Gui.Misc;
using ZalviRo.dordelix.Collections;

namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Config {
    public class Model : IModel {
        private string configurationName;
        /// <summary>
        /// Either created from the configuration name or supplied by the caller. All property
        /// values live here, and the model keeps no copies of its own.
        /// </summary>
        Client.Data.Ddi.IDdi.Config config;

        public Model(string configurationName) {
            this.configurationName = configurationName;
            this.config = new Client.Data.Ddi.IDdi.Config(configurationName);
        }
        /// <summary>
        /// Shares an existing Config, so edits made through this model are visible to any other
        /// holder of the same instance.
        /// </summary>
        public Model(string configName, Client.Data.Ddi.IDdi.Config config) {
            this.configurationName = configName;
            this.config = config;
        }


        #region IModelRO Members

        public string ConfigurationName {
            get { return configurationName; }
        }

        public bool DisplayCertificateTabInConfig {
            get { return config.DisplayCertificateTabInConfig; }
        }
        #endregion

        #region IModel Members
        /// <summary>
        /// Raised synchronously from each setter and from SaveConfig. With no subscribers the null
        /// checks skip it.
        /// </summary>
        public event ModelEventsHandlerDelegate ModelEventsHandler;

        public void SaveConfig() {
            // The write happens before the ConfigSaved event, so a handler reacting to it sees the
            // persisted state.
            config.WriteConfig(this.configurationName);
            if (this.ModelEventsHandler != null)
                this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ConfigSaved));
        }
        #endregion

        #region ICloneable Members

        public object Clone() {
            // Cloning is not offered; any call throws NotSupportedException.
            throw new NotSupportedException();
        }

        #endregion

        #region IModelRO Members

        public string ProjectId {
            get { return config.ProjectId; }
            // The Config value is written before the event, so handlers reading ProjectId get the
            // new id.
            set { config.ProjectId = value; if (this.ModelEventsHandler != null) this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ProjectIdChanged)); }
        }

        public IList<string> ExtraProjectIds {
            // Each read wraps the current Config list in a new IListROImpl, while the setter
            // passes the caller's list to Config as given.
            get { return new IListROImpl<string>(config.ExtraProjectsIds); }
            set { config.ExtraProjectsIds = value; if (this.ModelEventsHandler != null) this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ExtraProjectIdsChanged)); }
        }

        public string CertificateFilePath {
            get { return config.CertificateFilePath; }
            set { config.CertificateFilePath = value; if (this.ModelEventsHandler != null) this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.CertificateFilePathChanged)); }
        }

        public string DefaultEmail {
            get { return config.DefaultEmail; }
            set { config.DefaultEmail = value; if (this.ModelEventsHandler != null) this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.DefaultEmailChanged)); }
        }

        public SecureString DefaultPass {
            get { return config.DefaultPass; }
            set { config.DefaultPass = value; if (this.ModelEventsHandler != null) this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.DefaultPassChanged)); }
        }

        public string ClientId {
            get { return config.ClientId; }
            set { config.ClientId = value; if (this.ModelEventsHandler != null) this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ClientIdChanged)); }
        }

        public SecureString ClientSecret {
            get { return config.ClientSecret; }
            set { config.ClientSecret = value; if (this.ModelEventsHandler != null) this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ClientSecretChanged)); }
        }


        public IList<string> GuiEnabledProcesses {
            get { return new IListROImpl<string>(config.GuiEnabledProcesses); }
            set { config.GuiEnabledProcesses = value; if (this.ModelEventsHandler != null) this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.GuiEnabledProcessesChanged)); }
        }

        public bool DisableRefreshToken {
            get { return config.DisableRefreshToken; }
            set { config.DisableRefreshToken = value; if (this.ModelEventsHandler != null) this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.DisableRefreshTokenChanged)); }
        }

        public bool UseDefaultWebBrowserForGuiAuthorization {
            get { return config.UseDefaultWebBrowserForGuiAuthorization; }
            set { config.UseDefaultWebBrowserForGuiAuthorization = value; if (this.ModelEventsHandler != null) this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.UseDefaultWebBrowserForGuiAuthorizationChanged)); }
        }

        public bool AlwaysGetTableDetails {
            get { return config.AlwaysGetTableDetails; }
            set { config.AlwaysGetTableDetails = value; if (this.ModelEventsHandler != null) this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.AlwaysGetTableDetailsChanged)); }
        }

        public bool UseUserAndPasswordAsProjectIdAndRefreshToken {
            get { return config.UseUserAndPasswordAsProjectIdAndRefreshToken; }
            set { 
                config.UseUserAndPasswordAsProjectIdAndRefreshToken = value;
                if (this.ModelEventsHandler != null)
                    this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.UseUserAndPasswordAsProjectIdAndRefreshTokenChanged)); 
                // Turning this option on also forces DisableRefreshToken off through its own
                // setter, so listeners get two events in order:
                // UseUserAndPasswordAsProjectIdAndRefreshTokenChanged, then
                // DisableRefreshTokenChanged. Turning it off leaves DisableRefreshToken as it is.
                if (value) {
                    this.DisableRefreshToken = false;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries which model property changed, or that the configuration was saved.
    /// </summary>
    public class ModelEventArgs {
        public enum EventTypeEnum {
            /// <summary>
            /// Value 0, which is what the parameterless constructor leaves in EventType.
            /// </summary>
            Zero,
            ProjectIdChanged,
            ExtraProjectIdsChanged,
            CertificateFilePathChanged,
            DefaultEmailChanged,
            DefaultPassChanged,
            ClientIdChanged,
            ClientSecretChanged,
            GuiEnabledProcessesChanged,
            DisableRefreshTokenChanged,
            UseDefaultWebBrowserForGuiAuthorizationChanged,
            AlwaysGetTableDetailsChanged,
            UseUserAndPasswordAsProjectIdAndRefreshTokenChanged,
            ConnectionStringChanged,//this is the last one that is considered IDdiConfiguration Properties instead of configuration properties itself
            /// <summary>
            /// ConfigSaved is 10000, well above the sequential values 1 to 13 of the
            /// property-change members.
            /// </summary>
            ConfigSaved = 10000
        }
        public ModelEventArgs() {
        }
        public ModelEventArgs(EventTypeEnum eventType) {
            EventType = eventType;
        }
        public EventTypeEnum EventType { get; set; }
    }
}
