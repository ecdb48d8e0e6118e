/*
 * Hands out readers over one named source, either straight from its provider or replayed from a
 * DataTable cache. A reusable request loads the provider's reader into the table once and closes
 * it, so later calls get fresh readers over the same rows. When IdName is set, each reader is
 * wrapped in DataReaderWithAutomaticID with IdName and IdOrdinal.
 */
using System;
using System.Data;

namespace ZalviRo.Data.Reader.Reusable {
	public class DataReaderBase : IReusableDataReader {
		protected DataTable dt = null;

		private IDataReaderProvider iDataReaderProvider = null;

		private string tableName = null;
		private bool used = false;

		public int IdOrdinal { get; set; }
		public string IdName { get; set; }
		public bool DisableReusability { get; set; }

		public string TableName {
			get { return tableName; }
			set { tableName = value; }
		}

		public DataReaderBase(string tableName, IDataReaderProvider iDataReaderProvider) {
			this.tableName = tableName;
			this.iDataReaderProvider = iDataReaderProvider;
		}

		public IDataReader GetDataReader(bool reusable) {
			// Once any reader has been handed out, a reusable request on an instance with
			// reusability disabled throws.
			if(reusable && DisableReusability && used) {
				throw new Exception("Reusability has been disabled for this instance of ZalviRo.Data.Reader.Reusable.IDataReader, and the underlying IDataReader has already been used.");
			}
			if(reusable && dt == null && !DisableReusability) {
				IDataReader dr = iDataReaderProvider.GetDataReader();
				dt = new DataTable();
				dt.Load(dr);
				dr.Close();
			}
			used = true;
			// A cached table is served even when reusable is false.
			if(dt != null) {
				if(IdName == null) {
					return dt.CreateDataReader();
				}
				else
				return new DataReaderWithAutomaticID((IDataReader)dt.CreateDataReader(), IdName, IdOrdinal);
			}
			if(IdName == null) {
				return iDataReaderProvider.GetDataReader();
			}
			else
				return new DataReaderWithAutomaticID(iDataReaderProvider.GetDataReader(), IdName, IdOrdinal);
		}
	}

	/// <summary>
	/// dt is set here, so every call is served from the given table and the null reader behind the
	/// provider is never asked.
	/// </summary>
	public class DataTableDataReader : DataReader {
		public DataTableDataReader(DataTable dt)
			: base(dt.TableName, null) {
			this.dt = dt;
		}
	}

	public class DataReader : DataReaderBase {
		public DataReader(string tableName, IDataReader reader)
			: base(tableName, new IDataReaderProviderImpl(reader)) {
		}
	}
}
