using System;
using ZalviRo.D7Sql.Wrapper;
using ZalviRo.SqlCells.Wrapper;

namespace ZalviRo.TabularData.Sql
{
	/// <summary>
	/// A TabularDataSqlProvider is an implementation of ITabularDataSqlProvider.
	/// </summary>
	public interface ITabularDataSqlProvider : IDisposable
	{
		/// <summary>
		/// Parses an SQL.
		/// </summary>
		/// <param name="sql">The SQL to parse</param>
		/// <returns>The parsed SQL</returns>
		IParsedSql Parse(string sql);
	}

	public class TabularDataSqlProvider : ITabularDataSqlProvider
	{
		/// <summary>
		/// Only the first select of the text is kept; the semicolon terminates the statement for
		/// the parser.
		/// </summary>
		public IParsedSql Parse(string sql)
		{
			CellHolder selectCell;
			using (Parser parser = new Parser())
			{
				selectCell = parser.GetFirstSelect(sql + ";");
			}
			// The parser is disposed before ParsedSql is built, so the returned cell must not
			// depend on it staying open.
			return new ParsedSql(selectCell);
		}

		/// <summary>
		/// Holds no resources; the flag only records the call.
		/// </summary>
		public void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
			}
		}
		bool _disposed = false;
	}
}
