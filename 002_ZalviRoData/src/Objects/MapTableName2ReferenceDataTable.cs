/*
 * Dictionary type mapping table names to reference DataTables.
 */
using System.Collections.Generic;
using System.Data;

namespace ZalviRo.Data.Objects {
	public class MapTableName2ReferenceDataTable :
		Dictionary<string, DataTable> {
	}
}
