namespace ZalviRo.TabularData.Ddi.IDdi.Cpp {
public partial class SimpleLogFileWriter {
	private void Init(string filePath) {
		m_CSimpleLogFileWriterHolder = new MfcInterop.SimpleLogWriterHandle(filePath);
	}

	public virtual void Write(string data) {
		m_CSimpleLogFileWriterHolder.Write(data);
	}

	public virtual void WriteLine(string data) {
		m_CSimpleLogFileWriterHolder.WriteLine(data);
	}
}
}
