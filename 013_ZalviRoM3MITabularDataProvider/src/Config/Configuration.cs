/*
 * Adds host, port and key settings to the shared tabular-data configuration. Both constructors
 * register the three names as relevant parameters. Load passes each constant default to
 * SetParameterValue after the base load, and each property getter falls back to the same constant
 * when no value is stored.
 */
using ZalviRo.TabularData.Config;

namespace ZalviRo.M3.MI.TabularData.Provider.Config
{
	public class Configuration : ZalviRo.TabularData.Config.Configuration, IConfiguration
	{
		#region Constants
		public const string DefaultHost = "10.253.201.100";
		public const int DefaultPort = 16405;
		public const string DefaultKey = "YOUR_KEY";
		#endregion

		#region Constructors
		public Configuration()
			: base()
		{
			AddRelevantParameters();
		}

		public Configuration(string iniFile, string section)
			: base(iniFile, section)
		{
			AddRelevantParameters();
		}

		private void AddRelevantParameters()
		{
			RelevantParameters.Add("Host");
			RelevantParameters.Add("Port");
			RelevantParameters.Add("Key");
		}
		#endregion

		#region Methods
		public override void Load()
		{
			base.Load();

			// The base values are loaded first, so these calls always run after them.
			SetParameterValue("Host", DefaultHost, false);
			SetParameterValue("Port", DefaultPort, false);
			SetParameterValue("Key", DefaultKey, false);
		}
		#endregion

		#region Properties
		public string Host { get { return Get("Host", DefaultHost); } set { Set("Host", value); } }
		public int Port { get { return Get("Port", DefaultPort); } set { Set("Port", value); } }
		public string Key { get { return Get("Key", DefaultKey); } set { Set("Key", value); } }
		#endregion
	}
}
