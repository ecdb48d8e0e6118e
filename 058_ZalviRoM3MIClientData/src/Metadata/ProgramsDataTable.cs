/*
 * Lists the MI programs by running LstPrograms with no parameters through the shared schema
 * loader.
 */
using System.Collections.Generic;

namespace ZalviRo.M3.MI.Client.Data.Metadata {
	public class ProgramsDataTable:SchemaDataTable {
		public static ProgramsDataTable GetSchema(IConnectionProvider connectionProvider,int maxRec=0) {
			return GetSchema<ProgramsDataTable>(connectionProvider,"LstPrograms",new Dictionary<string,string>(),maxRec);
		}
	}
}
