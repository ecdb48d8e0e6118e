/*
 * Supplies the logger implementation that log output is written to.
 */
namespace ZalviRo.Core.Diagnostics.Logging
{
    public interface ILogWriterProvider
    {
        ILoggerImplementation GetLogger();
    }
}
