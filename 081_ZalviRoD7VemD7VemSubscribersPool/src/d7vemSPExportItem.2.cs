/*
 * Presents one pooled export as an export item: it holds the id the manager exposed, plus the real
 * subscriber id and real export id behind it, and forwards calls to the real COM export item.
 * Almost every member resolves that item afresh through getIVEMExportItem, which walks from the
 * VEM office to the real subscriber's export manager and then to the export item. Each call hands
 * the item to its own AutoReleaseComObjects, so the item is released when the call ends. The three
 * export methods add configured flags; when the 0x1000 bit is set they request a page path and
 * have the manager's holder share the real subscriber. EndExport ends the real item and then has
 * the manager end and drop its mapping, at most once per instance.
 */
using System;
using D7VEMLib;
using ZalviRo.ggotools.Misc;
using ZalviRo.ggotools.InteropServices;
using ZalviRo.Core;
using ZalviRo.Configuration.Common;
using ZalviRo.D7Vem.D7VemSubscribersPool.Export;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
	/// <summary>
	/// Instances are built by the manager's Enter, which returns a new wrapper on each call, so
	/// several wrappers for one exposed id all look up the same holder.
	/// </summary>
	internal class d7vemSPExportItem:IDisposable, VEMExportItem
	{
		#region Data
		/// <summary>
		/// Flag sets read once per process by the static constructor and ORed into the caller's
		/// flags by ExportPDF, ExportOutputFormat and ExportHTML respectively.
		/// </summary>
		static private D7VEM_ExportFLagsEnum _pdfExportFlags;
		static private D7VEM_ExportFLagsEnum _outputExportFlags;
		static private D7VEM_ExportFLagsEnum _htmlExportFlags;
		private d7vemSPExportManager _d7vemSPExportManager;
		/// <summary>
		/// Set only after the manager's EndExport returns, so a repeated EndExport skips the
		/// manager call, while a manager call that threw leaves it false for a retry.
		/// </summary>
		private bool _d7vemSPExportManagerEndExportCalled = false;
		/// <summary>
		/// Cached at construction because the manager's EndExport asks its map to delete this id's
		/// holder; EndExport reaches the real item through these without a map lookup.
		/// </summary>
		private String _realSubscriberId;
		private int _realExportId;
		#endregion Data
		
		#region Constructor/Destructor
		static d7vemSPExportItem()
		{
			Ini ini = new Ini();
			// The ini path comes from this settings property; the manager's PrepareNewExport reads
			// the same path again for its own key.
			string d7vemIniFilePath = (new Settings()).GetProperty("zalviro.data.ddi.aliases.filepath");
			
			// Each key falls back to 0x1000 when the ini file does not supply it, so by default
			// every export path sees the 0x1000 bit set and takes its keep-alive branch.
			_pdfExportFlags = (D7VEM_ExportFLagsEnum)ini.GetProfileInt("General", "D7VEM_PoolPdfExportFlags", 0x1000, d7vemIniFilePath);
			_outputExportFlags = (D7VEM_ExportFLagsEnum)ini.GetProfileInt("General", "D7VEM_PoolOutputExportFlags", 0x1000, d7vemIniFilePath);
			_htmlExportFlags = (D7VEM_ExportFLagsEnum)ini.GetProfileInt("General", "D7VEM_PoolHtmlExportFlags", 0x1000, d7vemIniFilePath);
		}

        ~d7vemSPExportItem()
        {
        	// Dispose only takes and releases a lock on this instance, so finalization frees
        	// nothing held here.
        	this.Dispose();
        }
		#endregion Constructor/Destructor
		
		#region IVEMExportItem Functions
		/// <summary>
		/// Always set by the constructor; the int casts in getIVEMExportItem,
		/// shareRealSubscriberWithOthers and EndExport depend on that.
		/// </summary>
		private Nullable<int> _d7vemSPExportManagerId = null;

		/// <summary>
		/// The manager's lookup throws if the id is not in its map, so an item can only be built
		/// for an export that is still mapped.
		/// </summary>
		public  d7vemSPExportItem(int d7vemSPExportManagerId,
		                          d7vemSPExportManager d7vemSPExportManager)
		{
			_d7vemSPExportManagerId = d7vemSPExportManagerId;
			_d7vemSPExportManager = d7vemSPExportManager;
			var info = _d7vemSPExportManager.GetSubscriberPoolAccessAndExportIdInfo(d7vemSPExportManagerId);
			_realSubscriberId = info.SubscribersPoolAccess.RealSubscriberId;
			_realExportId = info.RealExportId;
		}

		/// <summary>
		/// The office and the real export manager are queued for release when the using ends, but
		/// the returned export item is not, so the caller owns it; every caller here inserts it
		/// into its own AutoReleaseComObjects.
		/// </summary>
		private IVEMExportItem getIVEMExportItem(string realSubscriberId,
		                                         int realExportId)
		{
			using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
			{
				IVEMOffice vemOffice = Helpers.GetVemOffice();
				arelco.Insert(0, vemOffice);
				
				IVEMExportManager vemExpMng = vemOffice.Enter(realSubscriberId);
				arelco.Insert(0, vemExpMng);
				
				IVEMExportItem vemExpItem = vemExpMng.Enter(realExportId);
				return vemExpItem;
			}
		}

		/// <summary>
		/// Looks the holder up again on every call instead of using the cached ids, so once the
		/// manager has removed this id the lookup throws rather than reaching a real item.
		/// </summary>
		private IVEMExportItem getIVEMExportItem()
		{
			using(new AutoReleaseComObjects())
			{
				var info = _d7vemSPExportManager.GetSubscriberPoolAccessAndExportIdInfo((int)_d7vemSPExportManagerId);
				IVEMExportItem vemExpItem = getIVEMExportItem(info.SubscribersPoolAccess.RealSubscriberId,
				                                              info.RealExportId);
				return vemExpItem;
			}
		}

		/// <summary>
		/// Delegates to the holder for this id, and likewise throws if the id is no longer mapped.
		/// </summary>
		private void shareRealSubscriberWithOthers()
		{
			var info = _d7vemSPExportManager.GetSubscriberPoolAccessAndExportIdInfo((int)_d7vemSPExportManagerId);
			info.ShareSubscriberWithOthers();
		}
		
		/// <summary>
		/// Unlike the export methods, it neither logs nor adds flags; exceptions pass straight to
		/// the caller.
		/// </summary>
		public  void AddObject(String Identifier,
		                       object pInterface)
		{
			using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
			{
				IVEMExportItem vemExpItem = getIVEMExportItem();
				arelco.Insert(0, vemExpItem);
		
    			vemExpItem.AddObject(Identifier,
    			                     pInterface);
			}
		}

		/// <summary>
		/// Uses the cached ids rather than the map, because the map entry may already be gone after
		/// an earlier EndExport.
		/// </summary>
		public void EndExport()
		{
			Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
			                                                       _d7vemSPExportManagerId)
			                        + "EndExport");
			
			using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
			{
				try
				{
					// Failures of the real item's EndExport are swallowed so that the manager's
					// cleanup below still runs; only a failure in that cleanup is logged and
					// rethrown.
					try
					{
						IVEMExportItem vemExpItem = getIVEMExportItem(_realSubscriberId, _realExportId);
						arelco.Insert(0, vemExpItem);
						vemExpItem.EndExport();
					}
					catch(Exception)
					{
					}
					
					// The flag makes the manager's EndExport run at most once per instance; it
					// ends the holder and removes its map entry, after which this item's map-based
					// members throw.
					if(!_d7vemSPExportManagerEndExportCalled
					   && _d7vemSPExportManagerId != null)
					{
						_d7vemSPExportManager.EndExport((int)_d7vemSPExportManagerId);
						_d7vemSPExportManagerEndExportCalled = true;
					}
					
					Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
				                                                       _d7vemSPExportManagerId)
			                        		+ "EndExport succeeded");
				}
				catch(Exception e)
				{
					Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
					                                                       _d7vemSPExportManagerId)
			                        		+ "EndExport FAILED: exception:" + Environment.NewLine +
			                        		ZalviRo.Core.ExceptionBase.GetMessage(true, e, 5, true));
					throw;
				}
			}
		}

		public  int ExportHTML(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos,
		                       String PreferredTempPath,
		                       int ExportFlags)
		{
			Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
			                                                       _d7vemSPExportManagerId)
					                + "ExportHTML: PreferredTempPath=[" + PreferredTempPath + "]");

			// Configured flags are added to the caller's bits and never replace them: a caller's
			// 0x2 with the default 0x1000 gives 0x1002.
			ExportFlags |= (int)_htmlExportFlags;
			using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
			{
				try
				{
					IVEMExportItem vemExpItem = getIVEMExportItem();
					arelco.Insert(0, vemExpItem);

					// The returned count is logged as the number of pages and handed back to the
					// caller.
					int ret = vemExpItem.ExportHTML(pGetDatabaseConnectionInfos,
					                                PreferredTempPath,
					                                ExportFlags);
				
					// Tested on the combined flags, so the bit can come from the caller or the ini
					// value; 0x1002 & 0x1000 is nonzero, so the branch runs.
					bool keepAlive = (0 != (ExportFlags & 0x1000));
					if(keepAlive)
					{
						// The returned path is discarded; only the call for page index 1 is made
						// before the holder shares the real subscriber.
						vemExpItem.GetPagePath(1);
						shareRealSubscriberWithOthers();
					}
				
					Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
				                                                       _d7vemSPExportManagerId)
				                            + "ExportHTML succeeded, # of pages:" + ret.ToString());
					
					return ret;
				}
				catch(Exception e)
				{
					// The failure is logged with the export item id prefix and a nested exception
					// message, then rethrown unchanged by throw.
					Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
					                                                       _d7vemSPExportManagerId)
			                        		+ "ExportHTML FAILED: exception:" + Environment.NewLine +
				                            ZalviRo.Core.ExceptionBase.GetMessage(true, e, 5, true));
					throw;
				}
			}
		}

		public  void ExportOutputFormat(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos,
		                                String OutputFormatName,
		                                String InitialFile,
		                                String Topic,
		                                String FileNameOutFormat,
		                                String PreferredTempPath,
		                                int ExportFlags)
		{
			Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
			                                                       _d7vemSPExportManagerId)
					                 + "ExportOutputFormat: OutputFormatName=[" + OutputFormatName + "]"
					                 + ", InitialFile=[" + InitialFile + "]"
					                 + ", Topic=[" + Topic + "]"
					                 + ", FileNameOutFormat=[" + FileNameOutFormat + "]"
					                 + ", PreferredTempPath=[" + PreferredTempPath + "]");
					                 					                 
			
			// Same flag merge as ExportHTML, using the output-format flag set.
			ExportFlags |= (int)_outputExportFlags;
			using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
			{
				try
				{
					IVEMExportItem vemExpItem = getIVEMExportItem();
					arelco.Insert(0, vemExpItem);

					vemExpItem.ExportOutputFormat(pGetDatabaseConnectionInfos,
					                              OutputFormatName,
					                              InitialFile,
					                              Topic,
					                              FileNameOutFormat,
					                              PreferredTempPath,
					                              ExportFlags);
				
					bool keepAlive = (0 != (ExportFlags & 0x1000));
					if(keepAlive)
					{
						// Here page index 0 is requested, unlike ExportHTML's index 1; the path is
						// discarded.
						vemExpItem.GetPagePath(0);
						shareRealSubscriberWithOthers();
					}
					
					Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
				                                                       _d7vemSPExportManagerId)
			                        		+ "ExportOutputFormat succeeded");
				}
				catch(Exception e)
				{
					Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
					                                                       _d7vemSPExportManagerId)
			                        		+ "ExportOutputFormat FAILED: exception:" + Environment.NewLine +
				                            ZalviRo.Core.ExceptionBase.GetMessage(true, e, 5, true));
					throw;
				}
			}
		}

		public  void ExportPDF(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos,
		                       String PreferredTempPath,
		                       int ExportFlags)
		{
			Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
			                                                       _d7vemSPExportManagerId)
					                + "ExportPDF: PreferredTempPath=[" + PreferredTempPath + "]");
					                					                 

			// Same flag merge as ExportHTML, using the PDF flag set.
			ExportFlags |= (int)_pdfExportFlags;
			using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
			{
				try
				{
					IVEMExportItem vemExpItem = getIVEMExportItem();
					arelco.Insert(0, vemExpItem);

					vemExpItem.ExportPDF(pGetDatabaseConnectionInfos,
					                     PreferredTempPath,
					                     ExportFlags);
				
					bool keepAlive = (0 != (ExportFlags & 0x1000));
					if(keepAlive)
					{
						// As in ExportOutputFormat, page index 0 is requested and the path is
						// discarded.
						vemExpItem.GetPagePath(0);
						shareRealSubscriberWithOthers();
					}

					Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
				                                                       _d7vemSPExportManagerId)
			                        		+ "ExportPDF succeeded");
				}
				catch(Exception e)
				{
					Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
					                                                       _d7vemSPExportManagerId)
			                        		+ "ExportPDF FAILED: exception:" + Environment.NewLine +
				                            ZalviRo.Core.ExceptionBase.GetMessage(true, e, 5, true));
					throw;
				}
			}
		}
		
		/// <summary>
		/// A plain pass-through with no logging; any COM failure reaches the caller.
		/// </summary>
		public String GenerateJSONParameters(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos)
		{
			using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
			{
				IVEMExportItem vemExpItem = getIVEMExportItem();
				arelco.Insert(0, vemExpItem);

				return vemExpItem.GenerateJSONParameters(pGetDatabaseConnectionInfos);
			}
		}
		
		public String GetDefaultDestination()
		{
			using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
			{
				IVEMExportItem vemExpItem = getIVEMExportItem();
				arelco.Insert(0, vemExpItem);

				return vemExpItem.GetDefaultDestination();
			}
		}
		
		public String GetElementPath(int index,
		                             String Identifier)
		{
			using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
			{
				IVEMExportItem vemExpItem = getIVEMExportItem();
				arelco.Insert(0, vemExpItem);

				return vemExpItem.GetElementPath(index, Identifier);
			}
		}
		
		/// <summary>
		/// Returns the real item's path unchanged; the file length is read only for the log line.
		/// </summary>
		public  String GetPagePath(int index)
		{
			String ret;
			using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
			{
				IVEMExportItem vemExpItem = getIVEMExportItem();
				arelco.Insert(0, vemExpItem);

				ret = vemExpItem.GetPagePath(index);
				
				String lenString;
				// FileInfo throws for a null or malformed path, and Length throws when the file is
				// missing; the error text is logged in place of the length, so logging never makes
				// GetPagePath fail.
				try
				{
					var fi = new System.IO.FileInfo(ret);
					lenString = fi.Length.ToString();
				}
				catch(Exception fe)
				{
					lenString = ZalviRo.Core.ExceptionBase.GetMessage(true, fe, 5, true);
				}
				
				Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
				                                                       _d7vemSPExportManagerId)
					                + "GetPagePath: index=[" + index + "] => [" + ret + "], len=" + lenString);
			}
			
			return ret;
		}
		
		public  object GetParameters(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos)
		{
			Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
			                                                       _d7vemSPExportManagerId)
					                + "GetParameters");
			
			// The try encloses the using, so a failure is logged after the item has already been
			// released.
			try
			{
				using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
				{
					IVEMExportItem vemExpItem = getIVEMExportItem();
					arelco.Insert(0, vemExpItem);

					var ret = vemExpItem.GetParameters(pGetDatabaseConnectionInfos);
					
					Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
				                                                       _d7vemSPExportManagerId)
			                        		+ "GetParameters succeeded");

					return ret;
				}
			}
			catch(Exception e)
			{
				Global.Logger.WriteLine(FileLogger.GetExportItemIDText(_d7vemSPExportManager.SubscriberId,
				                                                       _d7vemSPExportManagerId)
			                        		+ "GetParameters FAILED: exception:" + Environment.NewLine +
			                        		ZalviRo.Core.ExceptionBase.GetMessage(true, e, 5, true));
				throw;
			}
		}
		
		/// <summary>
		/// Each property read repeats the full lookup from office to item, so reading several
		/// properties costs one lookup and release per read.
		/// </summary>
		public  String ItemName
		{
			get
			{
				using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
				{
					IVEMExportItem vemExpItem = getIVEMExportItem();
					arelco.Insert(0, vemExpItem);

					return vemExpItem.ItemName;
				}
			}
		}
		
		public  int ItemType
		{
			get
			{
				using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
				{
					IVEMExportItem vemExpItem = getIVEMExportItem();
					arelco.Insert(0, vemExpItem);

					return vemExpItem.ItemType;
				}
			}
		}
		
		public  String ProjectName
		{
			get
			{
				using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
				{
					IVEMExportItem vemExpItem = getIVEMExportItem();
					arelco.Insert(0, vemExpItem);

					return vemExpItem.ProjectName;
				}
			}
		}
		
		public  int State
		{
			get
			{
				using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
				{
					IVEMExportItem vemExpItem = getIVEMExportItem();
					arelco.Insert(0, vemExpItem);

					return vemExpItem.State;
				}
			}
		}
		
		public  String LEOItemID
		{
			get
			{
				using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
				{
					IVEMExportItem vemExpItem = getIVEMExportItem();
					arelco.Insert(0, vemExpItem);

					return vemExpItem.LEOItemID;
				}
			}
		}
		#endregion IVEMExportItem Functions

	
    	/// <summary>
    	/// Only takes and releases the lock on this instance and holds no resources, so calling it
    	/// from the finalizer or more than once has no effect.
    	/// </summary>
    	public void Dispose()
        {
            lock(this)
            {
            }
        }
	}
}
