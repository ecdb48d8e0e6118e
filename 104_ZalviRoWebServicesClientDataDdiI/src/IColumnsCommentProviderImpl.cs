/*
 * Column comment provider that does nothing; the columns table comes back unchanged.
 */
using System.Data;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi
{
	internal class IColumnsCommentProviderImpl : IColumnsCommentProvider
	{
		public void UpdateColumnsComment(DataTable columns, string tablePath)
		{
		}
	}
}
