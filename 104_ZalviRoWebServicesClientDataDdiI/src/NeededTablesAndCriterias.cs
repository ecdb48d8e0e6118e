/*
 * Mutable holder for two string-to-int tables and a list of equality criteria, all created empty
 * with the instance.
 */
using System.Collections.Generic;

using ZalviRo.Web.Services.Client.Invoke;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi
{
	internal class NeededTablesAndCriterias
	{
		public Dictionary<string, int> NeededTables = new Dictionary<string, int>();
		public Dictionary<string, int> NeededParamTables = new Dictionary<string, int>();
		public List<OneEqualCriteria> Criterias = new List<OneEqualCriteria>();
	}
}
