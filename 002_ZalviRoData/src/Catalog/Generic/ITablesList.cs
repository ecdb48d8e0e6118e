/*
 * Ordered list of table definitions that also carries an extra key/value bag.
 */
using System.Collections.Generic;

namespace ZalviRo.Data.Catalog.Generic
{
	public interface ITablesList : IList<IOneTableDefinition>
	{
		IDictionary<object, object> Extra { get; set; }
	}
}
