using System;
using System.Runtime.InteropServices;

namespace ZalviRo.TabularData.Ddi.IDdi.Cpp {
/// <summary>
/// Holds no fields, so disposing it releases nothing.
/// </summary>
public class Helper : IDisposable {
	public Helper() {
	}

	/// <summary>
	/// The login stored with a SQL Server DDI configuration: section <paramref name="sqlServerDdiConfigurationName"/>
	/// of the SQL Server DDI INI (setting zalviro.data.ddi.sqlserver.filepath, beside its SERVERNAME), keys
	/// USERID and PASSWORD (encrypted). No user gives integrated security.
	/// </summary>
	public static DdiLoginInformation GetDdiLoginInformation(string sqlServerDdiConfigurationName) {
		var settings = new ZalviRo.Data.Ddi.Common.Configuration.Settings();
		var ini = new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni(settings.GetProperty(ZalviRo.Data.Ddi.Common.Configuration.Settings.SqlServerIniNameSpace));
		string userId = ini.GetProfileString(sqlServerDdiConfigurationName, "USERID", null);
		string password = ini.GetCryptedProfileString(sqlServerDdiConfigurationName, "PASSWORD", null);
		return new DdiLoginInformation(userId, password == null ? null : ZalviRo.Core.Strings.Extensions.ToSecureString(password, true));
	}

	private void ReleaseManaged() {
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
		if (disposing) {
			ReleaseManaged();
		}
	}

	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
}
