using System;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
	/// <summary>
	/// Represents the set of arguments passed when an SQL update statement is rewritten.
	/// </summary>
    public class SqlUpdatedEventArgs: EventArgs
    {
        #region Properties
        /// <summary>
        /// Specifies the <see cref="String"/> SQL-Update before it is Updated
        /// </summary>
        /// <value>The <see cref="String"/> Sql-Update class.</value>
        public string originalSql { get; set; }

        /// <summary>
        /// Specifies the <see cref="String"/> SQL-Update after it is Updated
        /// </summary>
        /// <value>The <see cref="String"/> Sql-Update class.</value>
        public string newSql { get; set; }
        #endregion
    }
}
