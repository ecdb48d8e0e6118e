using System.Runtime.InteropServices;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop
{
	/// <summary>
	/// COM entry point: connects to the upload service of the pipe (CallaTia[_pipeString]).
	/// </summary>
	[ComVisible(true)]
	public interface IUploadServiceProvider
	{
		IUploadService GetUploadService(string pipeString, object param);
	}
}
