/*
 * Exposes one named configuration for editing by wrapping a config object whose values are read
 * and written through properties. Each setter stores the value in the config and then, if a view
 * has assigned ModelEventsHandler, calls it with an event type naming the property that changed.
 * Getters for the object-valued settings return the result of Clone() instead of the stored
 * object, so an edit only reaches the config through a setter, which raises the event. SapMode and
 * M3Mode switch each other off, SqlServerDDI flags whether it differs from its first-read value,
 * and SaveConfig writes the config under the stored name.
 */
using System;
using System.Windows.Forms;
using this_Config = ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Config;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config
{
	/// <summary>
	/// Model part of the Model-View design pattern.
	/// </summary>
	/// <remarks>
	/// Event based model works by raising event on all change made to model values.
	/// Interested objects AddHandler to register for receiving specific change events.
	/// </remarks>
	public class Model : IModel
	{
		private string configurationName;
		private this_Config config;

		/// <summary>
		/// Holds the SqlServerDDI value seen on the first get and stays null until then; the setter
		/// compares against it to decide SqlServerDDIIsConfigSpecific.
		/// </summary>
		private string oldSqlServerDDI = null;



		//************* IModelRO

		public Model(string configurationName)
		{
			this.configurationName = configurationName;
			// Builds a fresh config from the name, so the same name is used both to load and, in
			// SaveConfig, to write.
			config = new this_Config(configurationName);
		}

		/// <summary>
		/// Create the model from config.
		/// </summary>
		/// <param name="config"></param>
		public Model(string configName,this_Config config)
		{
			// The name and config are kept independently, so SaveConfig writes this config under
			// configName even if it was loaded from elsewhere.
			this.configurationName = configName;
			this.config=config;
		}

		/// <summary>
		/// The configuration we are putting on display/editing.
		/// </summary>
		public string ConfigurationName
		{
			get
			{
				return configurationName;
			}
		}


		/// <summary>
		/// Delegate that VIEW sets to model so we can call it to have it handle our events.
		/// </summary>
		/// <remarks>ModelEventsHandlerDelegate is defined in IModel</remarks>
		public ModelEventsHandlerDelegate ModelEventsHandler
		{
			// Stays null until the view assigns it; every setter checks for null, so changes made
			// before that raise no event.
			get;
			set;
		}


		//*********** IModel


		/// <summary>
		/// URL
		/// </summary>
		public string URL
		{
			get
			{
				return config.ServiceURL;
			}
			set
			{
				config.ServiceURL=value;
				// The value is stored before the handler runs, so a handler reading URL already
				// sees the new value.
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.UrlChanged));
				}
			}
		}

		/// <summary>
		/// CredentialsType
		/// </summary>
		public ZalviRo.Web.Services.Client.CredentialsTypeEnum CredentialsType
		{
			get
			{
				return config.CredentialsType;
			}
			set
			{
				config.CredentialsType=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.CredentialsTypeChanged));
				}
			}
		}

		/// <summary>
		/// WindowsDomain
		/// </summary>
		public string WindowsDomain
		{
			get
			{
				return config.WindowsDomain;
			}
			set
			{
				config.WindowsDomain=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.WindowsDomainChanged));
				}
			}
		}

		/// <summary>
		/// WindowsPass
		/// </summary>
		public string WindowsPass
		{
			get
			{
				return config.WindowsPass;
			}
			set
			{
				config.WindowsPass=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.WindowsPasswordChanged));
				}
			}
		}

		/// <summary>
		/// WindowsUser
		/// </summary>
		public string WindowsUser
		{
			get
			{
				return config.WindowsUser;
			}
			set
			{
				config.WindowsUser=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.WindowsUserChanged));
				}
			}
		}

		/// <summary>
		/// UserParameterAutoUpdateInfo
		/// </summary>
		public LoginParameterAutoUpdateInfo UserParameterAutoUpdateInfo
		{
			get
			{
				// The getter hands out a clone, but the setter stores the caller's object itself,
				// so later edits to that object change the config without raising an event.
				return (LoginParameterAutoUpdateInfo)config.UserParameterAutoUpdateInfos.Clone();
			}
			set
			{
				config.UserParameterAutoUpdateInfos=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.UserParameterAutoUpdateInfosChanged));
				}
			}
		}

		/// <summary>
		/// PasswordParameterAutoUpdateInfo
		/// </summary>
		public LoginParameterAutoUpdateInfo PasswordParameterAutoUpdateInfo
		{
			get
			{
				return (LoginParameterAutoUpdateInfo)config.PasswordParameterAutoUpdateInfos.Clone();
			}
			set
			{
				config.PasswordParameterAutoUpdateInfos=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.PasswordParameterAutoUpdateInfosChanged));
				}
			}
		}

		/// <summary>
		/// EnableSQL2005DataSetSupport
		/// </summary>
		public bool EnableSQL2005DataSetSupport
		{
			get
			{
				return config.EnableSQL2005DataSetSupport;
			}
			set
			{
				config.EnableSQL2005DataSetSupport=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.EnableSQL2005DataSetSupportChanged));
				}
			}
		}

		/// <summary>
		/// SapMode
		/// </summary>
		public bool SapMode
		{
			get
			{
				return config.SapMode;
			}
			set
			{
				config.SapMode=value;

				// Turning SapMode on goes through the M3Mode setter, so M3ModeChanged is raised
				// before SapModeChanged. That setter only calls back here when its value is true,
				// so passing false ends the chain. Turning SapMode off leaves M3Mode unchanged.
				if (value) 
				{
					M3Mode=false;
				}

				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.SapModeChanged));
				}
			}
		}

		/// <summary>
		/// SapClientId
		/// </summary>
		public string SapClientId
		{
			get
			{
				return config.SapClientId;
			}
			set
			{
				config.SapClientId=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.SapClientIdChanged));
				}
			}
		}

		/// <summary>
		/// CachingPolicies
		/// </summary>
		public IDdi.Caching.OneServiceCachingPolicies CachingPolicies
		{
			get
			{
				return (IDdi.Caching.OneServiceCachingPolicies)config.CachingPolicies.Clone();
			}
			set
			{
				config.CachingPolicies=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.CachingPoliciesChanged));
				}
			}
		}

		/// <summary>
		/// SapR3Mode
		/// </summary>
		public bool SapR3Mode
		{
			get
			{
				return config.SapR3Mode;
			}
			set
			{
				config.SapR3Mode=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.SapR3ModeChanged));
				}
			}
		}

		/// <summary>
		/// M3Mode
		/// </summary>
		public bool M3Mode
		{
			get
			{
				return config.M3Mode;
			}
			set
			{
				config.M3Mode=value;

				// Mirror of SapMode: turning M3Mode on sets SapMode to false, raising
				// SapModeChanged before M3ModeChanged, and passing false stops the two setters
				// from calling each other again.
				if (value) 
				{
					SapMode=false;
				}

				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.M3ModeChanged));
				}
			}
		}

		/// <summary>
		/// LastM3WSHtmlPage
		/// </summary>
		public string LastM3WSHtmlPage
		{
			get
			{
				return config.LastM3WSHtmlPage;
			}
			set
			{
				config.LastM3WSHtmlPage=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.LastM3WSHtmlPageChanged));
				}
			}
		}

		/// <summary>
		/// DefaultArraySize
		/// </summary>
		public int DefaultArraySize
		{
			get
			{
				return config.DefaultArraySize;
			}
			set
			{
				config.DefaultArraySize=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.DefaultArraySizeChanged));
				}
			}
		}

		/// <summary>
		/// Timeout
		/// </summary>
		public int Timeout
		{
			get
			{
				return config.Timeout;
			}
			set
			{
				config.Timeout=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.TimeoutChanged));
				}
			}
		}

		/// <summary>
		/// SqlServerDDI
		/// </summary>
		public string SqlServerDDI
		{
			get
			{
				// Only the first read is captured; later reads never overwrite it, so it stays the
				// baseline for every later set.
				if (oldSqlServerDDI == null) 
				{
					oldSqlServerDDI = config.SqlServerDDI;
				}

				return config.SqlServerDDI;
			}
			set
			{
				config.SqlServerDDI=value;
				// Example: first read returns "A", so setting "B" stores true and setting "A"
				// again stores false. If the setter runs before any get, the baseline is still
				// null and any non-null value stores true.
				config.SqlServerDDIIsConfigSpecific = (oldSqlServerDDI != value);

				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.SqlServerDDIChanged));
				}
			}
		}

		/// <summary>
		/// DefaultArraySizeByMethod
		/// </summary>
		public DefaultArraySizeByMethod DefaultArraySizeByMethod
		{
			get
			{
				return (DefaultArraySizeByMethod)config.DefaultArraySizeByMethod.Clone();
			}
			set
			{
				config.DefaultArraySizeByMethod=value;
				if (ModelEventsHandler!=null)
				{
					ModelEventsHandler(this,new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.DefaultArraySizeByMethodChanged));
				}
			}
		}

		/// <summary>
		/// Save the configuration
		/// </summary>
		public void SaveConfig()
		{
			// If WriteConfig throws, the exception leaves this method before ConfigSaved is
			// raised.
			config.WriteConfig(this.configurationName);

			if (ModelEventsHandler!=null)
			{
				ModelEventsHandler(this, new Events.ModelEventArgs(Events.ModelEventArgs.EventTypeEnum.ConfigSaved));
			}
		}

		public object Clone()
		{
			// Returns the clone of the wrapped config rather than a new Model, so the caller gets
			// a config object with no handler attached.
			return config.Clone();
		}
	}
}
