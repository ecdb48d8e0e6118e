/*
 * Carries a user ID and a SecureString password as read-only values, exactly as given to the
 * constructor; nothing checks either for null.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZalviRo.TabularData.Ddi.IDdi.Cpp {
public class DdiLoginInformation : IDisposable {
	private string _userId;

	private SecureString _password;

	public string UserId => _userId;

	public SecureString Password => _password;

	public DdiLoginInformation(string userId, SecureString password) {
		_userId = userId;
		_password = password;
	}

	/// <summary>
	/// Empty, so Dispose leaves the SecureString untouched and whoever created it keeps
	/// responsibility for its cleanup.
	/// </summary>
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
		GC.KeepAlive(this);
	}
}
}
