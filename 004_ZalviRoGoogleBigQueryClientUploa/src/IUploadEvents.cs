using System.Runtime.InteropServices;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop
{
	/// <summary>
	/// The COM connection-point interface of UploadService: args is an IUploadEventArgs.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IUploadEvents
	{
		void OnServerEvent(object args);
	}
}
