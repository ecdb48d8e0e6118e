/*
 * Carries the yes-or-no outcome of an authentication attempt to listeners.
 */
namespace ZalviRo.Web.Protocol.Http
{
    using System;

    public class AuthenticatedOrNotEventArgs : EventArgs
    {
        public bool Authenticated { get; set; }
    }
}
