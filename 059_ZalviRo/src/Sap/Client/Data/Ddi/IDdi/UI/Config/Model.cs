/*
 * Presents one named configuration as an editable model. Every property reads and writes straight
 * through to a single Config object. Each setter then raises ModelEventsHandler, when one is
 * attached, with the event type for that property. The name is fixed when the model is built and
 * is used again by SaveConfig, which writes the Config under that name and then raises
 * ConfigSaved. One constructor builds a new Config from the name. The other adopts a Config the
 * caller already holds, so the caller and the model share that instance and see each other's
 * changes.
 */
namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config {
	using System;
	using System.Collections.Generic;
	using ZalviRo.Data.Ddi.Common;
	using ZalviRo.Data.Ddi.IDdi;
	using ZalviRo.Sap.Client.Data.Catalog;

	public class Model : IModel, IModelRO, ICloneable {

		// ------------------------------------------------------------

		private string configurationName;
		/// <summary>
		/// The only store for the settings; the model keeps no copies of the values.
		/// </summary>
		private ZalviRo.Sap.Client.Data.Ddi.IDdi.Config config;

		public Model(string configurationName) {
			this.configurationName = configurationName;

			// The name is also kept in configurationName, because SaveConfig writes under that
			// field and not under anything held by the Config.
			config = new ZalviRo.Sap.Client.Data.Ddi.IDdi.Config(configurationName);
		}

		/// <summary>
		/// The two arguments are not checked against each other, so SaveConfig writes this config
		/// under configName.
		/// </summary>
		public Model(string configName, ZalviRo.Sap.Client.Data.Ddi.IDdi.Config config) {
			configurationName = configName;
			this.config = config;
		}

		#region IModelRO Members

		public bool UseSapGuiConfig {
			get {
				return config.UseSapGuiConfig;
			}
			set {
				config.UseSapGuiConfig = value;

				// The event is raised after the value is stored, so a handler that reads the
				// property gets the new value. It is raised even when the new value equals the old
				// one, because no comparison is made; every setter below follows the same pattern.
				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.UseSapGuiConfigChanged));
				}
			}
		}

		public string SapGuiConfig {
			get {
				return config.SapGuiConfig;
			}
			set {
				config.SapGuiConfig = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.SapGuiConfigChanged));
				}
			}
		}

		public string SapLogonIniPath {
			get {
				return config.SapLogonIniPath;
			}
			set {
				config.SapLogonIniPath = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.SapLogonIniPathChanged));
				}
			}
		}

		public string Host {
			get {
				return config.Host;
			}
			set {
				config.Host = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.HostChanged));
				}
			}
		}

		public string MessageServer {
			get {
				return config.MessageServer;
			}
			set {
				config.MessageServer = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.MessageServerChanged));
				}
			}
		}

		public string LogonGroup {
			get {
				return config.LogonGroup;
			}
			set {
				config.LogonGroup = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.LogonGroupChanged));
				}
			}
		}

		public string Sid {
			get {
				return config.Sid;
			}
			set {
				config.Sid = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.SidChanged));
				}
			}
		}

		public int SystemNumber {
			get {
				return config.SystemNumber;
			}
			set {
				config.SystemNumber = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.SystemNumberChanged));
				}
			}
		}

		public string Mandt {
			get {
				return config.Mandt;
			}
			set {
				config.Mandt = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.MandtChanged));
				}
			}
		}

		public string Language {
			get {
				return config.Language;
			}
			set {
				config.Language = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.LanguageChanged));
				}
			}
		}

		public bool UseLoadBalancing {
			get {
				return config.UseLoadBalancing;
			}
			set {
				config.UseLoadBalancing = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.UseLoadBalancingChanged));
				}
			}
		}

		public string SqlServerDDI {
			get {
				return config.SqlServerDDI;
			}
			set {
				config.SqlServerDDI = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.SqlServerDDIChanged));
				}
			}
		}

		public bool ShowCubes {
			get {
				return config.ShowCubes;
			}
			set {
				config.ShowCubes = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ShowCubesChanged));
				}
			}
		}

		#pragma warning disable 618
		public bool GlobalArea {
			get {
				return config.GlobalArea;
			}
			set {
				config.GlobalArea = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.GlobalAreaChanged));
				}
			}
		}
		#pragma warning restore 618

		/// <summary>
		/// The list reference is stored as given, so whoever passes it in keeps sharing it with the
		/// Config. Controller.SetRfcList hands over a new List for each call.
		/// </summary>
		public IList<string> RfcList {
			get {
				return config.RFCList;
			}
			set {
				config.RFCList = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.RfcListChanged));
				}
			}
		}

		public OptionsEnum Options {
			get {
				return config.Options;
			}
			set {
				config.Options = value;

				if(ModelEventsHandler != null) {
					ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.OptionsChanged));
				}
			}
		}

		public string ConfigurationName {
			get {
				return configurationName;
			}
		}

		#endregion

		#region IModel Members

		/// <summary>
		/// A plain delegate property rather than an event, so assigning it with = replaces any
		/// handler set earlier unless the caller combines the delegates.
		/// </summary>
		public ModelEventsHandlerDelegate ModelEventsHandler {
			get;
			set;
		}

		/// <summary>
		/// The write comes first, so ConfigSaved is raised only when WriteConfig returns without
		/// throwing.
		/// </summary>
		public void SaveConfig() {
			config.WriteConfig(configurationName);

			if(ModelEventsHandler != null) {
				ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ConfigSaved));
			}
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Returns whatever Config.Clone gives, not a Model, so the result has no
		/// ModelEventsHandler and raises no events.
		/// </summary>
		public object Clone() {
			return config.Clone();
		}

		#endregion

	}

}
