/*
 * Lists one MI program's transactions by running LstTransactions with MINM set to that program
 * name through the shared schema loader.
 */
using System.Collections.Generic;

namespace ZalviRo.M3.MI.Client.Data.Metadata {
	public class TransactionsDataTable:SchemaDataTable {
		public static TransactionsDataTable GetSchema(IConnectionProvider connectionProvider,string MINM,int maxRec=0) {
			return GetSchema<TransactionsDataTable>(connectionProvider,"LstTransactions",new Dictionary<string,string> { { "MINM",MINM } },maxRec);
		}
	}
}
