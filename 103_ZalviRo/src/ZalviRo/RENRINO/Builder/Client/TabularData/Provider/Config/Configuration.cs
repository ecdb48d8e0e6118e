using System;
using System.Collections.Generic;
using System.Text;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Config
{
	/// <summary>
	/// Class encapsulates all configuration parameters read from config file.
	/// </summary>
	public class Configuration : ZalviRo.TabularData.Config.Configuration, IConfiguration
	{
		/// <summary>
		/// The machine name is read-only and is filled from the local machine on every Load,
		/// overriding any stored value.
		/// </summary>
		private const string _machineNameParameterName = @"MachineName";

		private IDictionary<string, string> _projects;

		/// <summary>
		/// Constructor. Call before the first call to ZalviRo.TabularData.Config.ConfigurationFactory.GetConfiguration method.
		/// </summary>
		public Configuration()
		{
			AddRelevantParameters();
		}

		/// <summary>
		/// Constructor. Call before the first call to ZalviRo.TabularData.Config.ConfigurationFactory.GetConfiguration method.
		/// </summary>
		/// <param name="iniFile">Name of the file to read configuration parameters from.</param>
		/// <param name="section">Settings section to read.</param>
		public Configuration(string iniFile, string section) : base(iniFile, section)
		{
			AddRelevantParameters();
		}

		private void AddRelevantParameters()
		{
			RelevantParameters.Add(_machineNameParameterName);
			ReadOnlyParameters.Add(_machineNameParameterName);
		}

		public override void Load()
		{
			base.Load();

			_map[_machineNameParameterName] = Environment.MachineName;
		}

		/// <summary>
		/// The stored text is a list of entries separated by "," or ";". Each entry is "key|value",
		/// or just "key", which then maps to itself. For example, "A|x;B" gives A→x and B→B. The
		/// result is parsed once and cached.
		/// </summary>
		public IDictionary<string, string> Projects
		{
			get
			{
				if (_projects == null)
				{
					const string name = @"Projects";
					var value = Get(name, string.Empty);
					var items = value.Split(new[] {',', ';'}, StringSplitOptions.RemoveEmptyEntries);
					_projects = new Dictionary<string, string>();
					foreach (var item in items)
					{
						// Because empty parts are dropped, "|x" yields only "x" and maps x to
						// itself. A later duplicate key replaces the earlier one.
						var pair = item.Split(new[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
						if (pair.Length >= 2)
							_projects[pair[0]] = pair[1];
						else
							_projects[pair[0]] = pair[0];
					}
				}
				return _projects;
			}
			// Writes entries as "key|value," with a trailing comma, which the getter ignores when
			// reading back. Null clears the list.
			set
			{
				const string name = @"Projects";
				string text;
				if (value == null)
				{
					_projects = new Dictionary<string, string>();
					text = string.Empty;
				}
				else
				{
					_projects = value;
					var sb = new StringBuilder();
					foreach (var pair in value)
					{
						sb.Append(pair.Key);
						sb.Append(@"|");
						sb.Append(pair.Value);
						sb.Append(@",");
					}
					text = sb.ToString();
				}
				Set(name, text);
			}
		}
	}
}
