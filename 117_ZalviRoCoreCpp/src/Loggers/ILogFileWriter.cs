namespace ZalviRo.Core.Cpp.Loggers
{
    /// <summary>
    /// What a log writer offers its users: text written as is, or as one line.
    /// </summary>
    public interface ILogFileWriter
    {
        void Write(string data);

        void WriteLine(string data);
    }
}
