/*
 * A disposable sink that writes messages with or without a line break.
 */
using System;

namespace ZalviRo.Core.Diagnostics.Logging
{
    public interface ILoggerImplementation : IDisposable
    {
        void Write(string msg);
        void WriteLine(string msg);
    }
}
