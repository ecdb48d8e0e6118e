/*
 * Resolves a settings namespace key to the full path of its config file: GetProperty looks the key
 * up in a static table of file names and joins the name to the folder that the shared
 * settingsFolders instance reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZalviRo.Configuration.Common;

namespace ZalviRo.MS.OData.Server.Configuration
{
	public class Settings : ISettingProperty
	{
		public const string CnDODataPortalSettings = "zalviro.cndodata.settings.filepath";

		private static IDictionary<string, string> mapNameSpace2FileName = new Dictionary<string, string>
		                                                                   {
			                                                                   {CnDODataPortalSettings, "ZalviRo.OData.Server.config"},
		                                                                   };

		private static ISettingsFolders settingsFolders = new SettingsFolders();

		public string GetProperty(string NameSpace)
		{
			if (NameSpace == null)
				throw new ArgumentNullException("NameSpace");
			string fileName;

			// Only CnDODataPortalSettings is mapped, so null and every other key throw instead of
			// yielding a path.
			if (!mapNameSpace2FileName.TryGetValue(NameSpace, out fileName))
			{
				throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
			}

			var combinedPath = Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), fileName);

			return combinedPath;
		}

		public void WriteProperty(string NameSpace, string value)
		{
			throw new NotImplementedException();
		}
	}
}
