/*
 * Internal callback contract that receives AuthenticatedOrNotEventArgs for an authentication
 * outcome.
 */
namespace ZalviRo.Web.Protocol.Http {
    internal interface INotifyAuthenticatedOrNot {
        void Notify(AuthenticatedOrNotEventArgs e);
    }
}
