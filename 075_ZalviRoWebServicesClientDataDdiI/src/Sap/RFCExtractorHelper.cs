using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZalviRo.Core.Forms;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Misc;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Sap.MethodsViewer
{
	/// <summary>
	/// The methods viewer's data access for a web-service configuration in SAP mode: the ERP's
	/// function modules are read through its SOAP RFC service (RfcService, at /sap/bc/soap/rfc of
	/// the configured host, for the configured client). The login typed at the first call is kept
	/// for the later ones.
	/// </summary>
	internal class RFCExtractorHelper : IRFCExtractorHelper
	{
		private const string Language = "E";
		private ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Config config;
		private RfcService clt;

		public RFCExtractorHelper(ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Config config)
		{
			this.config = config;
		}

		public string LastUserUsed { get; set; }
		public string LastPassUsed { get; set; }

		/// <summary>
		/// The functions the configuration's URL lists as its services.
		/// </summary>
		public IList<string> GetCurrentlySelectedBAPIs()
		{
			return ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Config.GetSAPBapisFromURL(config.ServiceURL);
		}

		public DataTable ReadTable(string tableName)
		{
			var fields = new RPY_FIEL[0];
			var docuTbl = new TLINE[0];
			var objTab = new RPY_OBJTAB[0];
			RPY_TABL info;
			RPY_TBTECH tech;
			getClt().RPY_TABLE_READ("M", "U", ref docuTbl, ref objTab, Language, tableName, ref fields, null, out info, out tech);
			return toDataTable(fields);
		}

		public DataTable ReadBAPIInterface(string bapiName)
		{
			var interfaces = new RFC_FUNINT[0];
			getClt().RFC_GET_FUNCTION_INTERFACE(bapiName, Language, null, ref interfaces);
			return toDataTable(interfaces);
		}

		/// <summary>
		/// Appends one row (name, group, text) per function found; in functionTextMask '*' stands
		/// for any text, and the text is matched anywhere in the function's short text.
		/// </summary>
		public void GetFunctionGroupAndText(DataTable dt, string funcNameMask, string groupNameMask, string searchedLanguage, string functionTextMask)
		{
			var functions = new RFCFUNC[0];
			getClt().RFC_FUNCTION_SEARCH(funcNameMask, ref functions, groupNameMask, searchedLanguage);
			var functionTextRegex = new Regex(Regex.Escape(functionTextMask ?? string.Empty).Replace(@"\*", ".*"), RegexOptions.IgnoreCase);
			foreach (var function in functions ?? new RFCFUNC[0])
			{
				if (functionTextRegex.IsMatch(function.STEXT ?? string.Empty))
					dt.Rows.Add(new object[] { function.FUNCNAME, function.GROUPNAME, function.STEXT });
			}
		}

		public IDictionary<string, string> GetMapGroup2Text()
		{
			var groups = new RFCGROUP[0];
			getClt().RFC_GROUP_SEARCH("*", ref groups, Language);
			IDictionary<string, string> map = new Dictionary<string, string>();
			foreach (var group in groups ?? new RFCGROUP[0])
				map[group.GROUPNAME] = group.STEXT;
			return map;
		}

		/// <summary>
		/// The SOAP RFC service offers no read of a function's source.
		/// </summary>
		public IList<string> GetBAPICode(string bapiName)
		{
			throw new System.NotSupportedException("The source of [" + bapiName + "] can't be read through the web service.");
		}

		private static DataTable toDataTable<T>(T[] items)
		{
			var dt = new DataTable("data");
			var properties = typeof(T).GetProperties();
			foreach (var property in properties)
				dt.Columns.Add(property.Name, typeof(string));
			foreach (var item in items ?? new T[0])
			{
				var row = dt.NewRow();
				foreach (var property in properties)
					row[property.Name] = Convert.ToString(property.GetValue(item, null));
				dt.Rows.Add(row);
			}
			return dt;
		}

		/// <summary>
		/// Asks for the login once (unless one is known); a cancelled login throws "canceled".
		/// </summary>
		private RfcService getClt()
		{
			if (clt != null)
				return clt;
			if (LastUserUsed == null)
			{
				using (var form = new FormLoginSAP())
				{
					if (DialogResult.OK != form.ShowDialog())
						throw new Exception("canceled");
					LastUserUsed = form.User;
					LastPassUsed = form.Pass;
				}
			}
			var service = new Uri(config.ServiceURL);
			string url = service.Scheme + "://" + service.Authority + "/sap/bc/soap/rfc";
			if (!string.IsNullOrEmpty(config.SapClientId))
				url += "?sap-client=" + Uri.EscapeDataString(config.SapClientId);
			clt = new RfcService { Url = url, Credentials = new NetworkCredential(LastUserUsed, LastPassUsed) };
			return clt;
		}
	}
}
