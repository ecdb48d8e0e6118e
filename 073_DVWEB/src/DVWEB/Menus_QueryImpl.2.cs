/*
 * Declares the enums, interfaces and data structs shared by the web layer. They cover output modes
 * and formats, menu item kinds, navigation states, browse and shortcut modes, and plain shapes for
 * folder contents, RSS items and home page items. IDWData groups its callbacks by the same three
 * modes that DWAsyncProcessMode lists.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;

using System.Data.Odbc;
using System.Data.OleDb;

using System.Drawing.Imaging;

using System.Web.Script.Serialization;

using DVBLL;


using NLogger = NLog.Logger;
using NLogManager = NLog.LogManager;

using System.Dynamic;

using ZalviRo.Secure.UserManagement;
using ZalviRo.Configuration;
using ZalviRo.MS.PowerBI.Api.Rest;
using ZalviRo.Driver.WCF;
using Newtonsoft.Json;



namespace DVWEB
{
	public enum DWAsyncProcessMode
	{
		Display,
		Download,
		Send
	}

	public enum DWOutputFormat
	{
		/// <summary>
		/// Only None is pinned to 0, so the rest take 1 to 6 in order; inserting a member shifts
		/// every later value.
		/// </summary>
		None = 0,
		PDF,
		HTML,
		Others,
		ExcelPT,
		ExcelRoambi,
		Preview

	}

	/// <summary>
	/// The values combine with bitwise OR, so IncludePreview | OWCCubeEnabled gives 0x0041; test
	/// single options with a mask, not with equality.
	/// </summary>
	[Flags]
	public enum DWOutputFormatParseOptions
	{
		None = 0,
		IncludePreview = 0x0001,
		IncludeDatabaseOutputs = 0x0002,
		OWCCubeEnabled = 0x0040
	}

	public enum ZalviroMenuItemType
	{
		None,
		Menu,
		MenuFolder,
		Query,
		Report,
		ReportBook,
		StaticQuery,
		StaticReport,
		StaticCube,
		SharedFolder,
		LinkFile,
		URL,
		Builder,
		Folder,
		File,
		QueriesFolder,
		ReportsFolder,
		GroupFolder,
		WFVFolder
	}

	/// <summary>
	/// Pairs share values, such as WebCfg and Configure at 2, so a switch can't hold both as
	/// separate cases and ToString may return either name. Because Init starts at 1,
	/// default(DVNavMenuState) is 0, which is not a named member.
	/// </summary>
	public enum DVNavMenuState
	{
		Init = 1,
		WebCfg = 2,
		Configure = 2,
		MenuItems = 3,
		Browse = 3,
		Tasks = 4,
		Planify = 4,
		GCharts = 5,
		Create = 5,
		WebPartsCfg = 6,
		Flows = 7,
		Publish = 7,
		WebAdmin = 8,
		Secure = 9
	}

	public enum BrowseMode
	{
		open,
		save,
		delete
	}

	public enum BrowseItemType
	{
		file,
		query,
		report
	}

	public enum DWShortcutMode
	{
		Standard,
		WebQuery,
		GoogleDataTable,
		QlikView,
		AtomFeed,
		PivotDataTable,
		REST,
		ShareLink
	}

	public interface ISessionsCache
	{
		void Set(string key, HttpSessionState session);
		bool IsNewSession(HttpContext context);
		void Remove(string key);
	}

	public interface IDWData
	{
		void SuccessDisplay(HttpContext context, string outputPath);
		void SuccessDownload(HttpContext context, string outputPath);
		void SuccessSend(HttpContext context, string outputPath);
		void ErrorDisplay(HttpContext context, Exception ex);
		void ErrorDownload(HttpContext context, Exception ex);
		void ErrorSend(HttpContext context, Exception ex);
		void InvalidDisplay(HttpContext context, string outputPath);
		void InvalidDownload(HttpContext context, string outputPath);
		void InvalidSend(HttpContext context, string outputPath);
	}

	public enum DWSecureDBStatus
	{
		LockedBySecure,
		LockedByWP,
		NotLocked
	}

	public enum DWPropertyType
	{
		String,
		Numeric,
		Date,
		Time,
		Timestamp,
		Unknown,
		// 6 and 7: values read from the directory (the Driver service's IsADUserProperty / IsADGroupProperty)
		AD_User,
		AD_Group,
		/// <summary>
		/// Its value is 8, the count of entries before it, since String starts at 0 and AD_Group is
		/// 7.
		/// </summary>
		Last // should must always be the last Enum entry
	}

	/// <summary>
	/// Being a struct whose fields are all references, a default instance holds null for the path
	/// and both arrays.
	/// </summary>
	public struct ZalviRoFolderContent
	{
		public string FolderPath;
		public string[] PathPaths;
		public ZalviRoFile[] Files;
	}

	/// <summary>
	/// Every field, pubdate included, is a string, so this type does no date parsing or formatting.
	/// </summary>
	public struct JSRSSItem
	{
		public string title;
		public string description;
		public string pubdate;
		public string link;
		public string imageurl;
		public string category;
		public string groups;

	}

	public struct JSHomePageItem
	{
		public string title;
		public string link;
		public string target;
		public bool display;
		public string thumbnail;

	}
}
