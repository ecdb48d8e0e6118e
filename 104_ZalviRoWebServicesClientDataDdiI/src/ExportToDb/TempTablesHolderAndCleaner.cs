using System.CodeDom.Compiler;
using System.Data.Common;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.ExportToDb
{
	/// <summary>
	/// holds names of temporary database tables
	/// </summary>
	public class TempTablesHolderAndCleaner  : ZalviRo.Data.TempTablesHolderAndCleaner
	{

		public TempTablesHolderAndCleaner(DbConnection cnx, string prefixTables) : base(cnx, prefixTables) { }
        
        /// <summary>
        /// destructor
        /// </summary>
        ~TempTablesHolderAndCleaner()
        {
            // Only unmanaged cleanup runs from the finalizer, since managed members may already be
            // finalized.
            dispose(false);
        }
    }
}
