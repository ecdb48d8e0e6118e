/*
 * Ordered list of column definitions that also carries an extra key/value bag.
 */
using System.Collections.Generic;

namespace ZalviRo.Data.Catalog.Generic
{
	public interface IColumnsList : IList<IOneColumnDefinition>
	{
		IDictionary<object, object> Extra { get; set; }
	}
}
