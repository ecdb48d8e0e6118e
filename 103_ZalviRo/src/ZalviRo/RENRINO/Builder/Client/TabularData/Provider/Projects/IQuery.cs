/*
 * Disposable query item that builds a data reader from parameter text keyed by name; RowsProvider
 * may pass a null map.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects
{
	public interface IQuery : d7vnrtEXLib.IZalviRoPrjItemQueryBase, IDisposable
	{
		bool HasExpired();
		DbDataReader CreateDataReader(IDictionary<string, string> mapParamValue);
	}
}
