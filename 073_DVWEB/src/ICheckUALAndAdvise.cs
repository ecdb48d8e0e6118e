/*
 * Declares a single CheckUAL check that returns true or false.
 */
using System.Data.Odbc;
using System.Data.OleDb;

using System.Web.UI;
using DVBLL;


using ZalviRo.Web;
using ZalviRo.Core;

public interface ICheckUALAndAdvise {
	bool CheckUAL();
}
