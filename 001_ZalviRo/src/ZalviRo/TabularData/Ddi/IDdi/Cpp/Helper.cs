using System;
using System.Runtime.InteropServices;

namespace ZalviRo.TabularData.Ddi.IDdi.Cpp {
/// <summary>
/// Holds no fields, so disposing it releases nothing.
/// </summary>
public class Helper : IDisposable {
	public Helper() {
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
