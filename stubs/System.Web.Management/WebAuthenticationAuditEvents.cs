// Stand-in for the ASP.NET health-monitoring audit events WebAuthenticationSuccessAuditEvent and
// WebAuthenticationFailureAuditEvent, which Mono's System.Web lacks: 034's authentication events
// derive from them, and without these types no reflection over ZalviRo.dll (EF6 loading its
// entity types, for one) can list its types under Mono. They are plain WebBaseEvents; the name that
// was authenticated is kept. Raising one notifies the health-monitoring providers configured for it:
// none is here (the sites' web.config have no healthMonitoring rules and Mono has no machine-wide
// ones; its WebBaseEvent.Raise throws NotImplementedException), so, as ASP.NET does then, it returns.
namespace System.Web.Management
{
    public class WebAuthenticationSuccessAuditEvent : WebBaseEvent
    {
        protected internal WebAuthenticationSuccessAuditEvent(string message, object eventSource, int eventCode, string nameToAuthenticate)
            : base(message, eventSource, eventCode)
        {
            NameToAuthenticate = nameToAuthenticate;
        }

        public string NameToAuthenticate { get; }

        public override void Raise()
        {
        }
    }

    public class WebAuthenticationFailureAuditEvent : WebBaseEvent
    {
        protected internal WebAuthenticationFailureAuditEvent(string message, object eventSource, int eventCode, string nameToAuthenticate)
            : base(message, eventSource, eventCode)
        {
            NameToAuthenticate = nameToAuthenticate;
        }

        public string NameToAuthenticate { get; }

        public override void Raise()
        {
        }
    }
}
