using System.Runtime.InteropServices;
using ZalviRo.Google.BigQuery.Client.Upload.Events;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop
{
	/// <summary>
	/// The upload service as COM hosts call it (each call goes to the WCF service); its events come
	/// through IUploadEvents.
	/// </summary>
	[ComVisible(true)]
	public interface IUploadService
	{
		UploadThreadState test();
		string PipeString { get; }
		void Ping();
		void PerformUploadsASAP(object Extra);
		IUploadSettings CreateSettings(string DatasetOrCompleteId, string TableId, string ProjectId, object Extra);
		void AddSettings(IUploadSettings settings, object Extra);
		ITableInformations GetTable(string DatasetOrCompleteId, string TableId, string ProjectId, object Extra);
		void DropTable(string DatasetOrCompleteId, string TableId, string ProjectId, object Extra);
		void Dispose();
	}
}
