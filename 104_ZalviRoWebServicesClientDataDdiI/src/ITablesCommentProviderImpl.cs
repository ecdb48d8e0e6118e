/*
 * Table comment provider that does nothing; the tables table is left as it is.
 */
using System.Data;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi
{
	internal class ITablesCommentProviderImpl : ITablesCommentProvider
	{
		public void UpdateTablesComment(DataTable tables)
		{
		}
	}
}
