/*
 * Maps the export ids it hands out to holders, each pairing a pooled subscriber access with the
 * real export id created on that subscriber. PrepareNewExport borrows a real subscriber from the
 * shared pool, prepares the real export through the VEM office, stores the holder under a fresh
 * exposed id and returns that id. Enter wraps a stored id in a d7vemSPExportItem, which calls back
 * into the lookup methods here. EndExport ends a holder and drops it from the map. DeleteEx
 * deletes either a mapped export or one the map still lists as not deleted. Exposed ids come from
 * one counter shared by all instances.
 */
using System;
using D7VEMLib;
using ZalviRo.ggotools.Misc;
using ZalviRo.ggotools.InteropServices;
using ZalviRo.Core;
using ZalviRo.Configuration.Common;
using ZalviRo.Data;
using ZalviRo.D7Vem.D7VemSubscribersPool.Export;
using ZalviRo.D7Vem.D7VemSubscribersPool.Pool;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
	internal class d7vemSPExportManager:IVEMExportManager2, IDisposable, VEMExportManager
	{
		internal String SubscriberId { get; set; }
		internal String ConnectionId { get; set; }

		private static IdManager _idManager = new IdManager();
		private static object _nextIDSyncObj = new object();
		
		/// <summary>
		/// When NextId returns 1, the exposed id is 10001; the lock and the static IdManager make
		/// the sequence shared by every manager in the process.
		/// </summary>
		private static int getNextId()
		{
			lock(_nextIDSyncObj)
			{
				return _idManager.NextId() + 10000;
			}
		}

		/// <summary>
		/// hashtable of SubscriberPoolAccessAndExportIdHolder with exportId as key
		/// </summary>
		private MapExportId2SubscriberPoolAccessAndExportIdHolder _mapExportId2SubscriberPoolAccessAndExportIdInfo = new MapExportId2SubscriberPoolAccessAndExportIdHolder();

		/// <summary>
		/// A missing id throws when throwIfNotFound is set, and gives null otherwise.
		/// </summary>
		public SubscriberPoolAccessAndExportIdHolder GetSubscriberPoolAccessAndExportIdInfo(int exportId, bool throwIfNotFound)
		{
			return _mapExportId2SubscriberPoolAccessAndExportIdInfo.GetSubscriberPoolAccessAndExportIdInfo(exportId,
			                                                                                               throwIfNotFound);
		}

		public SubscriberPoolAccessAndExportIdHolder GetSubscriberPoolAccessAndExportIdInfo(int exportId)
		{
			return GetSubscriberPoolAccessAndExportIdInfo(exportId, true);
		}

        ~d7vemSPExportManager()
        {
        	this.Dispose();
        }
        
        public d7vemSPExportManager(String subscriberId)
		{
        	SubscriberId = subscriberId;
		}

        public d7vemSPExportManager(String subscriberId,
                                    String connectionId)
		{
        	SubscriberId = subscriberId;
        	ConnectionId = connectionId;
		}
        
		/// <summary>
		/// Locked on this instance so that ending and removing a holder does not interleave with
		/// another EndExport on the same manager; a missing id throws before anything is ended.
		/// </summary>
		internal void EndExport(int exportId)
		{
			lock(this)
			{
				var info = GetSubscriberPoolAccessAndExportIdInfo(exportId);
				info.EndExport();
				
				_mapExportId2SubscriberPoolAccessAndExportIdInfo.DeleteSubscriberPoolAccessAndExportIdInfo(true, exportId);
			}
		}
		
		public void BrowseExportItems(ref object ret)
		{
			ret = _mapExportId2SubscriberPoolAccessAndExportIdInfo.BrowseExportItems(false);
		}

		public String ConnectionID()
		{
			return ConnectionId;
		}
		
		public void Delete(int ID)
		{
			DeleteEx(ID, true);
		}
		
		public void DeleteEx(int ID,
		                     bool bPurgeTempFiles)
		{
			Global.Logger.WriteLine(FileLogger.GetExportItemIDText(SubscriberId,
		                                                       ID)
	                        + "DeleteEx: bPurgeTempFiles=" + bPurgeTempFiles);
			
			try
			{
				// Looked up without throwing so that an id already ended can still be found in the
				// map's not-deleted records; these give only the real ids, which are deleted
				// through the holder's static DeleteEx.
				var info = GetSubscriberPoolAccessAndExportIdInfo(ID, false);
				if(info == null)
				{
					var infoNotDeleted = _mapExportId2SubscriberPoolAccessAndExportIdInfo.GetRealSubscriberIdAndExportIdFromNotDeletedExports(ID, false);
					if(infoNotDeleted != null)
					{
						SubscriberPoolAccessAndExportIdHolder.DeleteEx(infoNotDeleted.RealSubscriberId,
						                                               infoNotDeleted.RealExportId,
						                                               bPurgeTempFiles);
					}
					else
					{
						// An id found in neither record throws, and the catch below logs and
						// rethrows it.
						d7vemSPException.ThrowExportIdNotFound(ID);
					}
				}
				else
				{
					info.DeleteEx(bPurgeTempFiles);
				}

				Helpers.CleanupReturnedCOMInterfaces();
			
				Global.Logger.WriteLine(FileLogger.GetExportItemIDText(SubscriberId,
		                                                       ID)
	                        		+ "DeleteEx succeeded");
			}
			catch(Exception e)
			{
				Global.Logger.WriteLine(FileLogger.GetSubscribeIDText(SubscriberId)
			                        + "DeleteEx FAILED: exception:" + Environment.NewLine +
		                            ZalviRo.Core.ExceptionBase.GetMessage(true, e, 5, true));
				throw;
			}
		}

		/// <summary>
		/// The lookup only checks that the id is mapped and throws otherwise; the item's
		/// constructor repeats it.
		/// </summary>
		public VEMExportItem Enter(int ID)
		{
			try
			{
				var info = GetSubscriberPoolAccessAndExportIdInfo(ID);
				IVEMExportItem vemExpItem = new d7vemSPExportItem(ID, this);
				VEMExportItem ret = vemExpItem as VEMExportItem;
				
				Global.Logger.WriteLine(FileLogger.GetSubscribeIDText(SubscriberId)
		                        + "Enter succeeded: ID=" + ID);
				
				return ret;
			}
			catch(Exception e)
			{
				Global.Logger.WriteLine(FileLogger.GetSubscribeIDText(SubscriberId)
			                        + "Enter FAILED: : ID=" + ID + ", exception:" + Environment.NewLine +
			                        ZalviRo.Core.ExceptionBase.GetMessage(true, e, 5, true));
				throw;
			}
		}
		
		public int PrepareNewExport(String ProjectPath,
		                            int ItemType,
		                            String ItemName)
		{
			Global.Logger.WriteLine(FileLogger.GetSubscribeIDText(SubscriberId)
		                        + "PrepareNewExport: [" + ProjectPath + "], type=" + ItemType
		                        + ", name=[" + ItemName + "]");
			
			// Housekeeping runs before each new export: the map's old deleted records and any
			// returned COM interfaces are cleaned up first.
			_mapExportId2SubscriberPoolAccessAndExportIdInfo.CleanupOldDeleted();
			
			Helpers.CleanupReturnedCOMInterfaces();

			int ret = 0;
			using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
			{
				IVEMOffice vemOffice = Helpers.GetVemOffice();
				arelco.Insert(0, vemOffice);
				
				SubscribersPoolAccess spa = null;
				IVEMExportManager vemExpMng = null;
				int? exportId = null;
				try
				{
					var pool = d7vemSPOffice.Pool;
					// Takes a real subscriber from the shared pool with the configured delay in
					// milliseconds; on success the holder built below keeps this access, and only
					// the failure path disposes it.
					spa = new SubscribersPoolAccess(pool,
					                                Helpers.GetGetSubscriberDelayInMilliseconds());

					vemExpMng = vemOffice.Enter(spa.RealSubscriberId);
					arelco.Insert(0, vemExpMng);
	
					var ini = new Ini();
					var d7vemIniFilePath = (new ZalviRo.Configuration.Common.Settings().GetProperty("zalviro.data.ddi.aliases.filepath"));
	
					// A nonzero ini value forces a failure here, before any real export exists, so
					// the cleanup path runs with exportId still null.
					var vemExportFlags = (D7VEM_ExportFLagsEnum)ini.GetProfileInt("General", "D7VEM_throwAtPrepareNewExport", 0, d7vemIniFilePath);
					if(vemExportFlags != 0)
					{
						throw new Exception("PAS PrepareNewExport");
					}
					exportId = vemExpMng.PrepareNewExport(ProjectPath,
					                                      ItemType,
					                                      ItemName);

					var info = new SubscriberPoolAccessAndExportIdHolder((int)exportId, spa);
					// The exposed id is allocated only after the real export succeeds, so failed
					// attempts consume no ids.
					ret = getNextId();
					
					_mapExportId2SubscriberPoolAccessAndExportIdInfo[ret] = info;
					
					Global.Logger.WriteLine(FileLogger.GetSubscribeIDText(SubscriberId)
		                        + "PrepareNewExport succeeded: exposed (returned) ExportItem Id=" + ret
		                        + ", real Id=" + (exportId == null ? "<null>" : exportId.ToString()));
				}
				catch(Exception e)
				{
					Global.Logger.WriteLine(FileLogger.GetSubscribeIDText(SubscriberId)
			                        + "PrepareNewExport FAILED: exception:" + Environment.NewLine +
		                            ZalviRo.Core.ExceptionBase.GetMessage(true, e, 5, true));
		            // The catch is inside the using, so vemExpMng is still held when it deletes a
		            // half-made real export; each cleanup step swallows its own error so that the
		            // original exception is the one rethrown.
		            try
		            {
		            	if(exportId != null)
		            	{
		            		vemExpMng.DeleteEx((int)exportId, true);
		            	}
		            }
		            catch(Exception)
		            {}
		            try
		            {
		            	if(spa != null)
		            	{
		            		spa.Dispose();
		            	}
		            }
		            catch(Exception)
		            {}
		            throw;
				}
			}
			
			return ret;
		}
		
		/// <summary>
		/// Passes true to the map's browse, where BrowseExportItems passes false.
		/// </summary>
		public object BrowseExportItems2()
		{
			var ret = _mapExportId2SubscriberPoolAccessAndExportIdInfo.BrowseExportItems(true);
			
			return ret;
		}
		
		public void Dispose()
		{
		}
	}
}
