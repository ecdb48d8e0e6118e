namespace ZalviRo.Core.Cpp.Loggers
{
    using ZalviRo.MfcInterop;

    public partial class SimpleLogFileWriter
    {
        private void Init(string filePath)
        {
            this.m_CSimpleLogFileWriterHolder = new NativeLogWriterHandle(filePath);
        }

        public virtual void Write(string data)
        {
            this.m_CSimpleLogFileWriterHolder.Append(data);
        }

        public virtual void WriteLine(string data)
        {
            this.m_CSimpleLogFileWriterHolder.Append(data + System.Environment.NewLine);
        }
    }
}

namespace ZalviRo.MfcInterop
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// The writer itself: each call appends to the file and closes it again, so several
    /// processes can log into the same file.
    /// </summary>
    internal partial class NativeLogWriterHandle
    {
        private static readonly object s_lock = new object();

        private string m_filePath;

        public NativeLogWriterHandle(string filePath)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(folder);
            this.m_filePath = filePath;
        }

        public void Append(string data)
        {
            lock (s_lock)
            {
                using (var stream = new FileStream(this.m_filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (var writer = new StreamWriter(stream, Encoding.UTF8))
                {
                    writer.Write(data);
                }
            }
        }

        public void Clear()
        {
            this.m_filePath = null;
        }
    }
}
