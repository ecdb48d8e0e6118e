namespace ZalviRo.D7Sql.Wrapper
{
	/// <summary>
	/// Turns a statement of the cell tree (text ended by a semicolon, as the parser takes it) into
	/// the SQL the driver that runs it executes. The cells print standard SQL with double-quoted
	/// identifiers, which the staging drivers take as is; the terminator is dropped.
	/// </summary>
	public class Translator
	{
		public string Translate(string sql, DDIXLib.IDdi ddi)
		{
			sql = sql.TrimEnd();
			while (sql.EndsWith(";"))
				sql = sql.Substring(0, sql.Length - 1).TrimEnd();
			return sql;
		}
	}
}
