namespace ZalviRo.MS.OData.Server.Configuration
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using ZalviRo.Configuration.Common;

	/// <summary>
	/// Resolves a settings namespace key to the full path of its file. Writing is not supported and
	/// always throws.
	/// </summary>
	public class Settings : ISettingProperty
	{
		#region Namespace

		public const string CnDODataPortalSettings = "zalviro.cndodata.settings.filepath";

		#endregion

		#region Interface ISettings

		/// <summary>
		/// 	Get the suggested location of the settings file.
		/// </summary>
		/// <param name="NameSpace">
		/// 	Namespace of the settings file.
		/// </param>
		/// <returns>
		/// 	String containing the full path to where the settings file is.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// 	Thrown if <paramref name="NameSpace" /> is null.
		/// </exception>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">
		/// 	Thrown if <paramref name="NameSpace" /> is not what we expect.
		/// </exception>
		public string GetProperty(string NameSpace)
		{
			// Checked before the lookup because Dictionary.TryGetValue throws its own
			// ArgumentNullException on a null key.
			if (NameSpace == null)
				throw new ArgumentNullException("NameSpace");

			string FileName = null;

			// Only CnDODataPortalSettings is mapped. Any other key throws, including one that
			// differs only in case, since the default comparer is case-sensitive.
			if (!mapNameSpace2FileName.TryGetValue(NameSpace, out FileName))
				throw new KeyNotFoundException("Unknown namespace: " + NameSpace);

			// For example, CnDODataPortalSettings gives ZalviRo.OData.Server.config inside the
			// folder from GetRENRINOProgramDataFolder.
			return Path.Combine(settingsFolders.GetRENRINOProgramDataFolder(), FileName);
		}

		/// <summary>
		/// 	Setter not supported.
		/// </summary>
		/// <param name="NameSpace"></param>
		/// <param name="value"></param>
		/// <exception cref="System.NotSupportedException">
		/// 	Thrown if this method is called.
		/// </exception>
		public void WriteProperty(string NameSpace, string value)
		{
			throw new System.NotSupportedException();
		}

		#endregion

		/// <summary>
		/// Used to map the NameSpace to the file.
		/// </summary>
		private static IDictionary<string, string> mapNameSpace2FileName =
			new Dictionary<string, string> {
		{ CnDODataPortalSettings,   @"ZalviRo.OData.Server.config"   }
	};

		/// <summary>
		/// Object for getting the common parts of path to settings files.
		/// </summary>
		private static ISettingsFolders settingsFolders = new SettingsFolders();
	}
}
