using System.Data.Odbc;
using System.Data.OleDb;

using System.Web.UI;
using DVBLL;

using DVSRV;

using ZalviRo.Web;
using ZalviRo.Core;
using ZalviRo.Core.Config;
using ZalviRo.Core.Profile;

/// <summary>
/// Implementers decide whether to proceed from CheckUAL's boolean result.
/// </summary>
public interface ICheckUALAndAdvise {
	bool CheckUAL();
}
