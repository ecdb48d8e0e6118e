/*
 * Event data holding an HA1 string and an Exception, both settable.
 */
using System;

namespace ZalviRo.Web.Protocol.Http
{
    public class HA1CalculatedOrNotEventArgs : EventArgs
    {
        public string HA1 { get; set; }
        public Exception ex { get; set; }
    }
}
