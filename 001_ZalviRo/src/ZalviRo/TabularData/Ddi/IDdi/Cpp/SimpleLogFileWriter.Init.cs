namespace ZalviRo.TabularData.Ddi.IDdi.Cpp {
public partial class SimpleLogFileWriter {
	private void Init(string filePath) {
		m_CSimpleLogFileWriterHolder = new MfcInterop.SimpleLogWriterHandle(filePath);
	}
}
}
