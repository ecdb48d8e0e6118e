/*
 * Resolves a known setting namespace to a path under the folder from GetRENRINOProgramDataFolder
 * by joining it with the file name mapped to that namespace. Only the JVM config namespace is
 * mapped, and writing throws NotSupportedException.
 */
using System;
using System.IO;
using System.Collections.Generic;

using ZalviRo.Configuration.Common;

namespace ZalviRo.DVWeb.Google.Visualization.DataSource.Query.Configuration
{
	public class Settings : ISettingProperty
	{
		public const string JavaVMConfigIniNameSpace = "zalviro.portal.google.visualization.query.jvm.config.filepath";

		// namespace, config relativefile path

		static IDictionary<string, string> mapNameSpace2IniFileName = new Dictionary<string, string>()
		{
			{ JavaVMConfigIniNameSpace, "ZalviRo.DVWeb.Google.Visualization.DataSource.Query.ini" },
		};

		static ISettingsFolders settingsFolders = new SettingsFolders();

		/// <summary>
		/// A null namespace throws ArgumentNullException and an unmapped one throws
		/// KeyNotFoundException. A mapping whose file name is null returns the folder itself.
		/// </summary>
		public string GetProperty(string NameSpace)
		{
			if (NameSpace == null)
			{
				throw new ArgumentNullException("NameSpace");
			}

			string fileName;

			if (!mapNameSpace2IniFileName.TryGetValue(NameSpace, out fileName))
			{
				throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
			}

			if (fileName == null)
			{
				return settingsFolders.GetRENRINOProgramDataFolder();
			}
			else
			{
				return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), fileName);
			}
		}

		public void WriteProperty(string NameSpace, string value)
		{
			throw new NotSupportedException();
		}
	}
}
