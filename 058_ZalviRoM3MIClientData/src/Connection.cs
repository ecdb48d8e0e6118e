/*
 * Adds data-reader access to the cached MI connection: a transaction is run, then its results are
 * read back through this same connection.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace ZalviRo.M3.MI.Client.Data {
	public interface IConnection:ZalviRo.M3.MI.Client.IConnection {
		DbDataReader CreateDataReader(string transaction,IField[] fields,IDictionary<string,string> mapParamValue,bool single=false);
	}

	public class Connection:ZalviRo.M3.MI.Client.Caching.CacheableConnection,IConnection {
		public DbDataReader CreateDataReader(string transaction,IField[] fields,IDictionary<string,string> mapParamValue,bool single=false) {
			// The call runs before the reader exists, and the reader then pulls rows and field
			// values from this connection.
			Access(single,transaction,mapParamValue);
			return new M3DataReader(this,fields,single);
		}
	}
}
