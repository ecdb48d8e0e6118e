/*
 * Exposes the upload service to COM clients by forwarding each call over a WCFClient connection.
 * UploadServiceProvider creates an UploadService, whose constructor opens the connection,
 * subscribes to all server events and relays them as UploadEventArgs through OnServerEvent. Each
 * service method builds a request, sends it through client.Proxy and wraps the response in a
 * COM-facing type, while a ServerFault becomes a plain Exception carrying the server's exception
 * type and message. Dispose closes the connection and drops the event subscriber.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ZalviRo.Google.BigQuery.Client.Upload.Events;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop
{
	[ComSourceInterfaces(typeof(IUploadEvents))]
	internal class UploadService : IUploadService, IDisposable
	{
		private WCFClient client;
		public UploadService(string pipeString, object param)
		{
			// CheckConnection runs before the handler is attached, so a failed connection throws
			// out of the constructor and no instance is returned.
			client = new WCFClient(pipeString);
			client.CheckConnection(ZalviRo.Google.BigQuery.Client.Upload.WCF.SubscribeTo.All);
			this.PipeString = pipeString;
			client.OnServerEvent += client_OnServerEvent;
		}

		public event ServerEventDelegate OnServerEvent;
		void client_OnServerEvent(object sender, UploadEventsArgs e)
		{
			try
			{
				if (OnServerEvent != null)
				{
					// Each server event is converted to the COM-visible UploadEventArgs before
					// subscribers see it.
					OnServerEvent(UploadEventArgs.FromWCFUploadEventArgs(e));
				}
			}
			catch(Exception)
			{
				throw;
			}
		}

		public UploadThreadState test()
		{
			try
			{
				// Re-checks the connection, reconnecting if a ping fails, then raises a local
				// InfoMessage event; Running is returned only when neither step throws.
				client.CheckConnection(ZalviRo.Google.BigQuery.Client.Upload.WCF.SubscribeTo.All);
				if (OnServerEvent != null)
				{
					OnServerEvent(new UploadEventArgs()
					{
						UploadState = UploadState.InfoMessage,
					});
				}
				return UploadThreadState.Running;
			}
			catch (FaultException<ServerFault> ex)
			{
				// HandleServerFaultException always throws a plain Exception built from the
				// fault's type name and message, so the throw that follows is never reached.
				WCFClient.HandleServerFaultException(ex);
				throw;
			}
		}

		public string PipeString { get; private set; }
		public void Ping()
		{
			try
			{
				client.Proxy.Ping(new PingRequest());
			}
			catch (FaultException<ServerFault> ex)
			{
				WCFClient.HandleServerFaultException(ex);
				throw;
			}
		}
		public void PerformUploadsASAP(object Extra)
		{
			try
			{
				client.Proxy.PerformUploadsASAP(new PerformUploadsRequest());
			}
			catch (FaultException<ServerFault> ex)
			{
				WCFClient.HandleServerFaultException(ex);
				throw;
			}
		}

		public IUploadSettings CreateSettings(string DatasetOrCompleteId, string TableId, string ProjectId, object Extra)
		{
			try
			{
				var response = client.Proxy.CreateSettings(new CreateSettingsRequest()
				{
					DatasetOrCompleteTableId = DatasetOrCompleteId,
					TableId = TableId,
					ProjectId=ProjectId,
				});
				return new UploadSettings(response.UploadSettings);
			}
			catch (FaultException<ServerFault> ex)
			{
				WCFClient.HandleServerFaultException(ex);
				throw;
			}
		}

		public void AddSettings(IUploadSettings settings, object Extra)
		{
			try
			{
				var s = settings as UploadSettings;
				// Values set through the wrapper are copied back into the underlying settings
				// object before it is sent, with field types converted from an array to a list.
				s.Settings.FieldTypes = settings.FieldTypes == null ? null : settings.FieldTypes.ToList();
				s.Settings.FieldCompatibilityCheckMode = settings.FieldCompatibilityCheckMode;
				client.Proxy.AddSettings(new AddSettingsRequest()
				{
					UploadSettings = s.Settings
				});
			}
			catch (FaultException<ServerFault> ex)
			{
				WCFClient.HandleServerFaultException(ex);
				throw;
			}
		}
	
		public ITableInformations GetTable(string DatasetOrCompleteId, string TableId, string ProjectId, object Extra)
		{
			try
			{
				var response = client.Proxy.GetTable(new GetTableRequest()
				{
					DatasetOrCompleteTableId = DatasetOrCompleteId,
					TableId = TableId,
					ProjectId = ProjectId
				});
				return new TableInformations(response);
			}
			catch (FaultException<ServerFault> ex)
			{
				WCFClient.HandleServerFaultException(ex);
				throw;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		
		public void DropTable(string DatasetOrCompleteId, string TableId, string ProjectId, object Extra)
		{
			try
			{
				client.Proxy.DropTable(new DropRequest()
				{
					DatasetOrCompleteTableId = DatasetOrCompleteId,
					TableId = TableId,
					ProjectId = ProjectId,
				});
			}
			catch (FaultException<ServerFault> ex)
			{
				WCFClient.HandleServerFaultException(ex);
				throw;
			}
		}

		public void Dispose()
		{
			if (client != null)
			{
				client.Dispose();
				client = null;
				if (OnServerEvent != null)
				{
					var d = OnServerEvent;
					OnServerEvent = null;
					try
					{
						Marshal.FinalReleaseComObject(d.Target);
					}
					catch(Exception)
					{
						throw;
					}
				}
			}
		}
	}

	[ComVisible(true)]
	[Guid("EFB9474E-E670-4A54-AEE1-7C8BBE0DA307")]
	public class UploadServiceProvider : IUploadServiceProvider
	{
		/// <summary>
		/// Each call creates a new service instance with its own connection and event subscription.
		/// </summary>
		public IUploadService GetUploadService(string pipeString,object param)
		{
			return new UploadService(pipeString,param);
		}
	}
}
