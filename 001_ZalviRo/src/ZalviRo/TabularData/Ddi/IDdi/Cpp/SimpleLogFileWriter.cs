/*
 * Owns a SimpleLogWriterHandle and disposes it once on either Dispose path; both constructors hand
 * a log file path to Init.
 */
using BRAROVEX;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ZalviRo.TabularData.Ddi.IDdi.Cpp {
public partial class SimpleLogFileWriter : IDisposable {
	private MfcInterop.SimpleLogWriterHandle m_CSimpleLogFileWriterHolder;

	public SimpleLogFileWriter() {
		// Path used when the caller gives none.
		Init("c:\\temp\\__LogFileWriter.log");
	}

	public SimpleLogFileWriter(string filePath) {
		Init(filePath);
	}

	private void ReleaseManaged() {
		ReleaseNative();
	}

	private void ReleaseNative() {
		if (null != m_CSimpleLogFileWriterHolder) {
			m_CSimpleLogFileWriterHolder?.Dispose();
			// Clearing the field makes later Dispose calls do nothing.
			m_CSimpleLogFileWriterHolder = null;
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
		// Both branches end in ReleaseNative, so the handle is released whichever way Dispose is
		// called.
		if (disposing) {
			ReleaseManaged();
		} else {
			ReleaseNative();
		}
	}

	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
		GC.KeepAlive(this);
	}
}
}
