/*
 * Declares the hooks that fill comments into DataTable listings of columns and tables.
 */
using System.Data;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi
{
    //-------------------------------------------------------------------------------------------------
    // Interfaces
    //-------------------------------------------------------------------------------------------------
    public interface IColumnsCommentProvider
    {
        void UpdateColumnsComment ( DataTable columns, string tablePath );
    }

    public interface ITablesCommentProvider
    {
        /// <summary>
        /// TablesCommentProviderBase reads each row's path from column 0 and writes the comment
        /// into column 1.
        /// </summary>
        void UpdateTablesComment ( DataTable tables );
    }
}
