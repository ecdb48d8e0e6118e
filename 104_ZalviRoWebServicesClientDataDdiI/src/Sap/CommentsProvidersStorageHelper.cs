/*
 * Persists table and column comments in two separate ini files, each under a comments section
 * keyed by path; the language argument is not used. Reads return null for a missing key, so
 * callers can tell an unstored path from a stored empty comment.
 */
using ZalviRo.Data.Ddi.Common;
using ZalviRo.dordelix.Misc;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap
{
	public class CommentsProvidersStorageHelper : ICommentsProvidersStorageHelper
	{
		private static string TABLES_ININAME = "saptables.ini";
		private static string COLUMNS_ININAME = "sapcolumns.ini";

		/// <summary>
		/// Shared by all store and get calls; the clear methods use a fresh Ini instead.
		/// </summary>
		private ZalviRo.Configuration.Common.Ini iniCache = new ZalviRo.Configuration.Common.Ini();

		#region ICommentsProvidersStorageHelper Membres

		public void ClearTablesCommentsStorage()
		{
			ZalviRo.Configuration.Common.Ini ini = new ZalviRo.Configuration.Common.Ini();
			// Removes every section of the tables file, not only the comments section.
			string[] sections = ini.ReadSections(TABLES_ININAME);
			foreach (string s in sections)
				ini.RemoveSection(s, TABLES_ININAME);
		}

		public void StoreTableComment(string path, string language, string comment)
		{
			iniCache.WriteProfileString("comments", path, comment, TABLES_ININAME);
		}

		public string GetTableComment(string path, string language)
		{
			// The one-character default is mapped to null below to signal an absent key.
			string comment = iniCache.GetProfileString("comments", path, "\x01", TABLES_ININAME);
			if ("\x01" == comment)
				comment = null;
			return comment;
		}

		public void StoreColumnComment(string path, string language, string comment)
		{
			iniCache.WriteProfileString("comments", path, comment, COLUMNS_ININAME);
		}

		public string GetColumnComment(string path, string language)
		{
			string comment = iniCache.GetProfileString("comments", path, "\x01", COLUMNS_ININAME);
			if ("\x01" == comment)
				comment = null;
			return comment;
		}

		public void ClearColumnsCommentsStorage()
		{
			ZalviRo.Configuration.Common.Ini ini = new ZalviRo.Configuration.Common.Ini();
			string[] sections = ini.ReadSections(COLUMNS_ININAME);
			foreach(string s in sections)
				ini.RemoveSection(s, COLUMNS_ININAME);
		}

		#endregion
	}
}
