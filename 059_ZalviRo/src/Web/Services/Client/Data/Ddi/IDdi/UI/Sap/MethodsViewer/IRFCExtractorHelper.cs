/*
 * Lists what the methods viewer needs from an RFC extraction backend. That covers remembered
 * credentials, the selected BAPIs, tables and BAPI interfaces read into DataTables, function group
 * lookup and BAPI code lines.
 */
using DDIXLib;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Sap.MethodsViewer
{
	public interface IRFCExtractorHelper
	{
		string LastUserUsed { get; set; }
		string LastPassUsed { get; set; }
		IList<string> GetCurrentlySelectedBAPIs();
		DataTable ReadTable(string tableName);
		DataTable ReadBAPIInterface(string bapiName);
		/// <summary>
		/// Returns nothing, so results must be written into the DataTable passed in.
		/// </summary>
		void GetFunctionGroupAndText(DataTable dt, string funcNameMask, string groupNameMask, string searchedLanguage, string functionTextMask);
		IDictionary<string, string> GetMapGroup2Text();
		IList<string> GetBAPICode(string bapiName);
	}
}
