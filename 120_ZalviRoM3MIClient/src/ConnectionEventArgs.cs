/*
 * Event payloads carrying the raising connection, plus the caught exception for busy-check
 * failures.
 */
using System;

namespace ZalviRo.M3.MI.Client
{
    public class ConnectionEventArgs : EventArgs
    {
        public Connection Connection { get; internal set; }
    }

    public class ConnectionBusyExceptionEventArgs : ConnectionEventArgs
    {
        public Exception ex { get; internal set; }
    }
}
