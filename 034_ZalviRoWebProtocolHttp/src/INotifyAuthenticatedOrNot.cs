/*
 * Internal callback that receives AuthenticatedOrNotEventArgs when an authentication outcome is
 * reported.
 */
namespace ZalviRo.Web.Protocol.Http {
	internal interface INotifyAuthenticatedOrNot {
		void Notify(AuthenticatedOrNotEventArgs e);
	}
}
