namespace ZalviRo.MfcInterop {
/// <summary>
/// The writer behind the handle is the log-file writer of ZalviRo.Core.Cpp.Loggers.
/// </summary>
internal partial class SimpleLogWriterHandle {
	private ZalviRo.Core.Cpp.Loggers.SimpleLogFileWriter m_writer;

	public SimpleLogWriterHandle(string filePath) {
		m_writer = new ZalviRo.Core.Cpp.Loggers.SimpleLogFileWriter(filePath);
	}

	public void Write(string data) {
		m_writer.Write(data);
	}

	public void WriteLine(string data) {
		m_writer.WriteLine(data);
	}

	private void Clear() {
		if (m_writer != null) {
			m_writer.Dispose();
			m_writer = null;
		}
	}
}
}
