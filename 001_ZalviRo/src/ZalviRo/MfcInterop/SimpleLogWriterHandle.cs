/*
 * Holds a caller-supplied CSimpleLogFileWriter pointer and returns it unchanged from GetObj;
 * Dispose() runs Clear through ReleaseManaged.
 */
using System;
using System.Runtime.InteropServices;
using BRAROVEX;

namespace ZalviRo.MfcInterop {
internal partial class SimpleLogWriterHandle : IDisposable {
	private unsafe CSimpleLogFileWriter* m_obj;

	public unsafe SimpleLogWriterHandle(CSimpleLogFileWriter* obj) {
		m_obj = obj;
	}

	private void ReleaseManaged() {
		Clear();
	}

	public unsafe CSimpleLogFileWriter* GetObj() {
		return m_obj;
	}

	/// <summary>
	/// Only the disposing path releases anything; with false it does nothing.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
		if (disposing) {
			ReleaseManaged();
		}
	}

	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
		// Keeps this object reachable until the cleanup above has finished.
		GC.KeepAlive(this);
	}
}
}
