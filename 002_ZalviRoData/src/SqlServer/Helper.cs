/*
 * SQL Server utility routines working over IDbConnection or IDbCommand: version and engine
 * queries, per-user schema creation, reading, setting and dropping extended properties, creating
 * and dropping synonyms, and reading a SqlBulkCopy row count. Overloads taking a connection create
 * and dispose their own command, while overloads taking a command overwrite its CommandText.
 * Several routines switch the connection's current database; only the two schema routines switch
 * it back afterwards. The FieldInfo for the bulk-copy counter is looked up once in the static
 * constructor and shared by every call.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;

using ZalviRo.Data;

namespace ZalviRo.Data.SqlServer
{
	public static class Helper
	{
		#region private datas
		private const string _rowsCopiedFieldName = @"_rowsCopied";
		/// <summary>
		/// Cached reflection handle for the non-public instance field named above, set by the
		/// static constructor and read by RowsCopiedCount.
		/// </summary>
		private static FieldInfo _rowsCopiedField;
		#endregion

		#region ctor
		static Helper()
		{
			_rowsCopiedField =
				typeof(SqlBulkCopy).GetField(_rowsCopiedFieldName,
					BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance);
		}
		#endregion

		#region Functions
		/// <summary>
		/// Skips the ChangeDatabase call when the connection is already on the requested database,
		/// so no extra round trip is made.
		/// </summary>
		public static void ChangeDatabase(IDbConnection cnx, string database)
		{
			if (cnx.Database != database)
				cnx.ChangeDatabase(database);
		}

		/// <summary>
		/// Replaces the command's text and runs one SERVERPROPERTY query. Its result is loaded into
		/// a new DataTable with the columns ProductVersion, ProductLevel, EngineEdition and
		/// Edition, in that order.
		/// </summary>
		public static DataTable GetVersionInfo(IDbCommand cmd)
		{
			cmd.CommandText =
				@"SELECT SERVERPROPERTY('ProductVersion') as ProductVersion, SERVERPROPERTY ('ProductLevel') as ProductLevel, SERVERPROPERTY ('EngineEdition') as EngineEdition, SERVERPROPERTY ('Edition') as Edition";
			using (var rdr = cmd.ExecuteReader())
			{
				DataTable dt = new DataTable();
				dt.Load(rdr);
				// An empty result throws instead of returning a table with no rows, so callers may
				// index Rows[0] directly.
				if (dt.Rows.Count < 1)
					throw new Exception("Unable to read SQL Server Version Information");
				return dt;
			}
		}

		public static DataTable GetVersionInfo(IDbConnection cnx)
		{
			using (var cmd = cnx.CreateCommand())
				return GetVersionInfo(cmd);
		}

		public static bool IsSqlAzure(this IDbCommand cmd)
		{
			// Reads column 2, the EngineEdition value, and trims it before comparing it as text;
			// an empty or DBNull cell yields an empty string, which does not match.
			string st1 = (GetVersionInfo(cmd).Rows[0][2] ?? String.Empty).ToString().Trim();
			string st2 = "5"; // SQL AZURE ( SQLAzure )

			return st2 == st1;
		}

		public static bool IsSqlAzure(IDbConnection cnx)
		{
			using (var cmd = cnx.CreateCommand())
				return IsSqlAzure(cmd);
		}
		#endregion

		#region GetUserDefaultSchema
		/// <summary>
		/// Same as the three-argument overload with removePointsInSchema set to true.
		/// </summary>
		public static string GetUserDefaultSchema(IDbConnection cnx, string database)
		{
			return GetUserDefaultSchema(cnx, database, true);
		}

		/// <summary>
		/// Switches to the given database and reads system_user. It then makes sure a schema named
		/// after that user exists, using the script from BuildCreateSchemaCommand. It returns the
		/// schema name computed the same way in C#: the part after the last backslash, with '_'
		/// doubled and then '.' turned into '_'. For example, DOMAIN\a.b_c gives a.b__c and then
		/// a_b__c.
		/// </summary>
		public static string GetUserDefaultSchema(IDbConnection cnx, string database, bool removePointsInSchema)
		{
			using (var cmd = cnx.CreateCommand())
			{
				// The check runs before anything is executed, so a blank database name throws
				// without touching the connection.
				if (String.IsNullOrWhiteSpace(database))
					throw new ArgumentException("GetUserDefaultSchema(): the database must be defined.");
				// Remembered so the finally block can return the connection to the database it was
				// on.
				string stOldCatalog = cnx.Database;
				try
				{
					string sUseCatalog = "use " + database;
					cmd.CommandText = sUseCatalog;
					cmd.ExecuteNonQuery();
					string sGetDefaultSchema = @"SELECT system_user";
					cmd.CommandText = sGetDefaultSchema;
					object result = cmd.ExecuteScalar();
					if (result == null)
						throw new Exception("unable to retrieve current system user");
					string systemUser = (string)result;
					// Passing null as user makes the script take system_user on the server side.
					string stCreateSchemaCommand = BuildCreateSchemaCommand(database, null, removePointsInSchema);
					cmd.CommandText = stCreateSchemaCommand;
					cmd.ExecuteNonQuery();
					string[] s = systemUser.Split('\\');
					string defaultSchema = s[s.GetLength(0) - 1];
					if (removePointsInSchema)
					{
						// Doubling underscores before replacing dots keeps names apart: a_b
						// becomes a__b while a.b becomes a_b.
						defaultSchema = defaultSchema.Replace(@"_", @"__");
						defaultSchema = defaultSchema.Replace('.', '_');
					}
					return defaultSchema;
				}
				finally
				{
					// Restores the previous database only when the target differs, comparing after
					// double-quote delimiters are removed. This also runs when an exception was
					// thrown above.
					if (Data.Helper.RemoveDelimiterIfNeeded(database, '"') != stOldCatalog)
					{
						string stUseOldDatabase = "use " + Data.Helper.AddDelimiter(stOldCatalog);
						cmd.CommandText = stUseOldDatabase;
						cmd.ExecuteNonQuery();
					}
				}
			}
		}
		#endregion

		#region CreateUserSchemaIfNeeded

		/// <summary>
		/// Builds a T-SQL batch that selects the database and takes the given user, or system_user
		/// when user is null; single quotes in the user literal are doubled. The batch keeps the
		/// text after the backslash and optionally applies the same '_' and '.' replacements as the
		/// C# code. It creates the schema only when sys.schemas has no schema of that name.
		/// </summary>
		private static string BuildCreateSchemaCommand(string database, string user, bool removePointsInSchema)
		{
			string sCreateSchemaCommand = "use " + database + "\r\n" +
					 "declare @usr nvarchar(128)\r\ndeclare @posBackSlash int\r\n" +
					 "select @usr = " + (user == null ? "system_user" : "'" + user.Replace("'", "''") + "'") + "\r\nprint @usr\r\n" +
					 "set @posBackSlash=CHARINDEX('\\',@usr)\r\n" +
					 "if (@posBackSlash > 0)\r\nbegin\r\n\tset @usr=SUBSTRING(@usr, @posBackSlash+1, 100)\r\nend";
			if (removePointsInSchema)
			{
				sCreateSchemaCommand += "\r\nset @usr=REPLACE(@usr, N'_', N'__')\r\nset @usr=REPLACE(@usr, N'.', N'_')\r\n";
			}
			sCreateSchemaCommand += "\r\nprint @usr\r\nIF NOT EXISTS (SELECT * FROM sys.schemas WHERE name = @usr)\r\nBEGIN\r\n\texec(N'create schema  [' + @usr + N']')\r\n\tprint N'schema ' + @usr + N' created.'\r\nEND\r\nELSE\r\nBEGIN\r\n\tprint N'schema ' + @usr + N' already exists.'\r\nEND";
			return sCreateSchemaCommand;
		}

		/// <summary>
		/// Runs the schema script on a command already pointed at the database and returns the
		/// schema name derived from user in C#. user must not be null here because it is split on
		/// backslashes.
		/// </summary>
		private static string CreateSchema(IDbCommand cmd, string database, string user, bool removePointsInSchema)
		{
			string sCreateSchemaCommand = BuildCreateSchemaCommand(database, user, removePointsInSchema);

			cmd.CommandText = sCreateSchemaCommand;
			cmd.ExecuteNonQuery();
			string[] s = user.Split('\\');
			string res = s[s.GetLength(0) - 1];
			if (removePointsInSchema)
			{
				res = res.Replace(@"_", @"__");
				res = res.Replace('.', '_');
			}
			return res;

		}

		/// <summary>
		/// Same as the four-argument overload with removePointsInSchema set to true.
		/// </summary>
		public static string CreateUserSchema(IDbConnection cnx, string database, string user)
		{
			return CreateUserSchema(cnx, database, user, true);
		}

		/// <summary>
		/// Creates the schema for an explicit user in the given database and returns its name. Like
		/// GetUserDefaultSchema, it switches the connection back to its previous database in the
		/// finally block.
		/// </summary>
		public static string CreateUserSchema(IDbConnection cnx, string database, string user, bool removePointsInSchema)
		{
			using (var cmd = cnx.CreateCommand())
			{
				if (String.IsNullOrWhiteSpace(database))
					throw new ArgumentException("GetUserDefaultSchema(): the database must be defined.");
				string stOldCatalog = cnx.Database;
				try
				{
					string sUseCatalog = "use " + database;
					cmd.CommandText = sUseCatalog;
					cmd.ExecuteNonQuery();
					return CreateSchema(cmd, database, user, removePointsInSchema);
				}
				finally
				{
					if (Data.Helper.RemoveDelimiterIfNeeded(database, '"') != stOldCatalog)
					{
						string stUseOldDatabase = "use " + Data.Helper.AddDelimiter(stOldCatalog);
						cmd.CommandText = stUseOldDatabase;
						cmd.ExecuteNonQuery();
					}
				}
			}
		}
		#endregion

		#region XXXXX  Object extended properties
		/*
         * Object (table, view, procedure, function, type) etended properties allow
         * user to store information in the database.
         * 
         * Extended properties are based on objects (tables, view, function, stored procedure, synomyms...)
         * and subObjects (columns, parameters, constraints...). 
         * 
         * "Context" is the sub object which contain the extended property
         * "name" is the name of the extended property
         * "value" is the value of the extended property
         * 
         * "major_id" is the id of the object
         * "minor_id" is the id of the subject, in the following example all extended properties returned are 
         * "context" level. Version of sql server prior 2016 does not support minor_ids in type 
         * PARAMETER = 3, COLUMN = 4, INDEX = 6, CONSTRAINT = 7, TRIGGER = 8, EVENT NOTIFICATION = 9, 
         * but sql server 2016 admits more like TABLE_VALUED_FUNCTION = 10, DATABASE_PRINCIPAL = 11, 
         * DMLTRIGGER = 16 
         * */
		/// <summary>
		/// Get the extended properties of an object
		/// </summary>
		/// <param name="cmd">command on the database</param>
		/// <param name="objectPath">Path of the object [MyDatabase].[schema312312].[object56]"</param>
		/// <returns>a list of object extended properties value for each context of the database : Table context(-1), 
		/// The function return a dictionary used as follow: 
		/// res[iContext][propertyName]->value</returns>
		public static IDictionary<Int32, IDictionary<string, string>>
			GetObjectExtendedProperties(IDbCommand cmd, string objectPath, Int32? minorId = null, string name = "MS_Description")
		{
			string[] tableArray = Data.Helper.SplitPath(objectPath);
			// Accepts schema.object or database.schema.object. With three parts the connection is
			// switched to that database and left there.
			if (2 > tableArray.Length || tableArray.Length > 3)
				throw new ArgumentException("Invalid object path: " + objectPath, "tablePath");
			string[] tableArray2 = Data.Helper.RemoveDelimiter(tableArray);
			tableArray2 = Data.Helper.RemoveDelimiter(tableArray2, new[] { '[', ']' });
			if (3 == tableArray.Length)
				cmd.Connection.ChangeDatabase(tableArray2[0]);
			// class=1 limits the query to object and column properties, and object_id resolves the
			// quoted path as given.
			string commandText =
			 "select minor_id, value, name, major_id from sys.extended_properties\r\n where class=1 and major_id = object_id(" + Data.Helper.QuoteString(objectPath) + ")";
			// Optional filters: minorId narrows the result to one context, and name defaults to
			// MS_Description, so passing null for name returns every property.
			if (minorId != null)
				commandText += " and minor_id=" + minorId.ToString();
			if (name != null)
				commandText += @"and name=" + Data.Helper.QuoteString(name);
			commandText += @" order by minor_id";
			cmd.CommandText = commandText;
			using (var rdr = cmd.ExecuteReader())
			{
				// Rows are grouped by minor_id into one dictionary per context. Within a context,
				// a repeated property name keeps the last value read, and a NULL value is stored
				// as null.
				Dictionary<int, IDictionary<string, string>> allContextes = new Dictionary<int, IDictionary<string, string>>();
				while (rdr.Read())
				{
					var minor_id = rdr.GetInt32(0);
					IDictionary<string, string> context;
					if (!allContextes.TryGetValue(minor_id, out context))
					{
						context = new Dictionary<string, string>();
						allContextes[minor_id] = context;
					}
					context[rdr.GetString(2)] = rdr.IsDBNull(1) ? null : rdr.GetString(1);
				}
				return allContextes;
			}
		}

		/// <summary>
		/// Set a Object Extended Property of a Database Object
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="typesAndNames">parameters to specify the object on which we want the extended attribute
		/// Example for a table
		/// SetObjectExtendedProperty(cnx, "Table","dbo" "MyTable",); </param>
		/// <param name="value"></param>
		/// <param name="name"></param>
		public static void SetObjectExtendedProperty(IDbCommand cmd, IList<KeyValuePair<string, string>> typesAndNames, string value, string name = "MS_Description")
		{
			// The list order fixes the level numbers: the first pair becomes
			// @level0type/@level0name, the second @level1type/@level1name, and so on.
			SetResetObjectExtendedProperty(cmd, typesAndNames, value, name, false);
		}


		/// <summary>
		/// Removes the named property through sp_dropextendedproperty, addressing the object with
		/// the same level pairs as the setter.
		/// </summary>
		public static void DropObjectExtendedProperty(IDbCommand cmd, IList<KeyValuePair<string, string>> typesAndNames, string name = "MS_Description")
		{
			SetResetObjectExtendedProperty(cmd, typesAndNames, null, name, true);
		}


		/// <summary>
		/// Set a Object Extended Property of a Database Object
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="objectType">type of the object, for example "Table"</param>
		/// <param name="objectPath">path of the object, for example "dbo.MyTable"</param>
		public static void SetObjectExtendedProperty(IDbCommand cmd, string objectType, string objectPath, string comment, string name = "MS_Description")
		{
			// Object-level variant: no column name is passed, so only the schema and object levels
			// are sent.
			SetObjectOrColumnExtendedProperty(cmd, objectType, objectPath, null, comment, name);
		}

		public static void SetObjectExtendedProperty(this IDbConnection cnx, string objectType, string objectPath, string comment, string name = "MS_Description")
		{
			using (var cmd = cnx.CreateCommand())
				SetObjectExtendedProperty( cmd, objectType, objectPath, comment, name );
		}

		public static void DropObjectExtendedProperty(IDbCommand cmd, string objectType, string objectPath, string name = "MS_Description")
		{
			DropObjectOrColumnExtendedProperty(cmd, objectType, objectPath, null, name);
		}
		public static void DropObjectExtendedProperty(IDbConnection cnx, string objectType, string objectPath, string name = "MS_Description")
		{
			using (var cmd = cnx.CreateCommand())
				DropObjectExtendedProperty( cmd, objectType, objectPath, name );
		}




		/// <summary>
		/// Resolves objectPath into a schema and an object name, then sets the property. Levels are
		/// Schema at 0, objectType at 1 and, when columnName is given, Column at 2. For example,
		/// ("Table", "dbo.T", "Id") sends Schema/dbo at level 0, Table/T at level 1 and Column/Id
		/// at level 2.
		/// </summary>
		public static void SetObjectOrColumnExtendedProperty(IDbCommand cmd, 
			string objectType, string objectPath, 
			string columnName, 
			string comment, string name = "MS_Description")
		{
			string[] tableArray = Data.Helper.SplitPath(objectPath);
			if (1 > tableArray.Length || tableArray.Length > 3)
				throw new ArgumentException("Invalid path: " + objectPath, "tablePath");
			string[] tableArray2 = Data.Helper.RemoveDelimiter(tableArray);
			tableArray2 = Data.Helper.RemoveDelimiter(tableArray2, new[] { '[', ']' });
			string schemaName;
			string objectName;
			// A three-part path switches the connection to its database first and leaves it there.
			if (3 == tableArray.Length)
			{
				ChangeDatabase(cmd.Connection, tableArray2[0]);
				schemaName = tableArray2[1];
				objectName = tableArray2[2];
			}
			else if (2 == tableArray.Length)
			{
				schemaName = tableArray2[0];
				objectName = tableArray2[1];
			}
			else
			{
				// A one-part path takes the caller's default schema from SCHEMA_NAME() on the
				// current connection.
				cmd.CommandText = "SELECT SCHEMA_NAME()";
				schemaName = cmd.ExecuteScalar().ToString();
				objectName = tableArray2[0];
			}
			List<KeyValuePair<string, string>> typesAndNames = new List<KeyValuePair<string, string>>();
			if (schemaName != null)
				typesAndNames.Add(new KeyValuePair<string, string>("Schema", schemaName));
			typesAndNames.Add(new KeyValuePair<string, string>(objectType, objectName));
			if (columnName != null)
				typesAndNames.Add(new KeyValuePair<string, string>("Column", columnName));
			SetObjectExtendedProperty(cmd, typesAndNames, comment, name);

		}

		public static void SetObjectOrColumnExtendedProperty(IDbConnection cnx, string objectType, string objectPath, string columnName, string comment, string name = "MS_Description")
		{
			using (var cmd = cnx.CreateCommand())
				SetObjectOrColumnExtendedProperty(cmd, objectType, objectPath, columnName, comment, name);

		}


		/// <summary>
		/// Removal counterpart of SetObjectOrColumnExtendedProperty. It needs at least
		/// schema.object: a one-part path is rejected here rather than resolved through
		/// SCHEMA_NAME().
		/// </summary>
		public static void DropObjectOrColumnExtendedProperty(IDbCommand cmd, string objectType, string objectPath, string columnName, string name = "MS_Description")
		{
			string[] tableArray = Data.Helper.SplitPath(objectPath);
			if (2 > tableArray.Length || tableArray.Length > 3)
				throw new ArgumentException("Invalid path: " + objectPath, "tablePath");
			string[] tableArray2 = Data.Helper.RemoveDelimiter(tableArray);
			tableArray2 = Data.Helper.RemoveDelimiter(tableArray2, new[] { '[', ']' });
			string schemaName;
			string objectName;
			if (3 == tableArray.Length)
			{
				ChangeDatabase(cmd.Connection, tableArray2[0]);
				schemaName = tableArray2[1];
				objectName = tableArray2[2];
			}
			else
			{
				schemaName = tableArray2[0];
				objectName = tableArray2[1];
			}
			List<KeyValuePair<string, string>> typesAndNames = new List<KeyValuePair<string, string>>();
			typesAndNames.Add(new KeyValuePair<string, string>("Schema", schemaName));
			typesAndNames.Add(new KeyValuePair<string, string>(objectType, objectName));
			if (columnName != null)
				typesAndNames.Add(new KeyValuePair<string, string>("Column", columnName));
			DropObjectExtendedProperty(cmd, typesAndNames, name);

		}

		public static void DropObjectOrColumnExtendedProperty(IDbConnection cnx, string objectType, string objectPath, string columnName, string name = "MS_Description")
		{
			using (var cmd = cnx.CreateCommand())
				DropObjectOrColumnExtendedProperty(cmd, objectType, objectPath, columnName, name);

		}


		#endregion

		#region private

		private static void SetResetObjectExtendedProperty(
			IDbCommand cmd, 
			IList<KeyValuePair<string, string>> typesAndNames, 
			string value, 
			string name, 
			bool drop)
		{
			string commandText;
			if (drop)
				commandText = "EXEC sp_dropextendedproperty\r\n@name = N" + Data.Helper.QuoteString(name);
			else
				commandText = "EXEC sp_addextendedproperty\r\n@name = N" +
										Data.Helper.QuoteString(name) +
										",@value = N" + (value == null ? "ull" : Data.Helper.QuoteString(value));
			int iLevel = 0;
			foreach (var kvp in typesAndNames)
			{
				// For a null level name, and likewise for a null value above, "ull" is appended
				// after the N prefix. The text then reads Null, so SQL NULL is passed; otherwise
				// the N prefix marks the quoted text as Unicode.
				commandText +=
					", @level" + iLevel.ToString() + "type = N" + Data.Helper.QuoteString(kvp.Key) +
					", @level" + iLevel.ToString() + "name = N" + (kvp.Value == null ? "ull" : Data.Helper.QuoteString(kvp.Value));
				iLevel++;
			}
			commandText += ";";
			cmd.CommandText = commandText;
			cmd.ExecuteNonQuery();
		}


		/// <summary>
		/// Splits a synonym path of one to three parts. A three-part path switches the connection
		/// to that database, and the DROP then uses only the bracket-delimited schema.name part.
		/// </summary>
		public static void DropSynonym(IDbCommand cmd, string synonymPath, bool checkIfExistsBeforeDrop = true)
		{
			string[] tableArray = Data.Helper.SplitPath(synonymPath);
			if (1 > tableArray.Length || tableArray.Length > 3)
				throw new ArgumentException("Invalid synonym path: " + synonymPath, "tablePath");
			string[] undelimitedParts = Data.Helper.RemoveDelimiter(tableArray);
			undelimitedParts = Data.Helper.RemoveDelimiter(undelimitedParts, new[] { '[', ']' });

			string schemaName;
			string objectName;
			string bracketedFullName;
			if (3 == tableArray.Length)
			{
				cmd.Connection.ChangeDatabase(undelimitedParts[0]);
				schemaName = undelimitedParts[1];
				objectName = undelimitedParts[2];
				bracketedFullName = Data.Helper.BuildPath(true, new[] { schemaName, objectName });
			}
			else if (2 == tableArray.Length)
			{
				schemaName = undelimitedParts[0];
				objectName = undelimitedParts[1];
				bracketedFullName = Data.Helper.BuildPath(true, new[] { schemaName, objectName });
			}
			else
			{
				schemaName = null;
				objectName = undelimitedParts[0];
				bracketedFullName = Data.Helper.BuildPath(true, new[] { objectName });
			}

			string commandText;
			// The guard checks sys.synonyms for the name and, when a schema part was given, for
			// its schema_id. With a one-part path, a synonym of that name in any schema matches.
			if (checkIfExistsBeforeDrop)
			{
				commandText = "IF EXISTS (SELECT * FROM sys.synonyms WHERE name = N" + Data.Helper.QuoteString(objectName) + " ";
				if (schemaName != null)
					commandText += "and \"schema_id\" = (select schema_id(" + Data.Helper.QuoteString(schemaName) + ")) ";
				commandText += ")";
			}
			else
				commandText = String.Empty;
			// Appended right after the closing parenthesis, so the guard and the drop form one
			// statement: IF EXISTS (...)DROP SYNONYM followed by the bracketed name.
			commandText += "DROP SYNONYM " + bracketedFullName;
			cmd.CommandText = commandText;
			cmd.ExecuteNonQuery();
		}

		public static void DropSynonym(this IDbConnection cnx, string synonymPath, bool checkIfExistsBeforeDrop = true)
		{
			using (var cmd = cnx.CreateCommand())
				DropSynonym( cmd, synonymPath, checkIfExistsBeforeDrop );
		}

		/// <summary>
		/// Parses the synonym path like DropSynonym, including the database switch for three parts.
		/// objectPath is inserted after FOR exactly as supplied, so it must already be a valid,
		/// delimited SQL name.
		/// </summary>
		public static void CreateSynonym(IDbCommand cmd, string synonymPath, string objectPath)
		{
			string[] tableArray = Data.Helper.SplitPath(synonymPath);
			if (1 > tableArray.Length || tableArray.Length > 3)
				throw new ArgumentException("Invalid synonym path: " + synonymPath, "tablePath");
			string[] undelimitedParts = Data.Helper.RemoveDelimiter(tableArray);
			undelimitedParts = Data.Helper.RemoveDelimiter(undelimitedParts, new[] { '[', ']' });

			string schemaName;
			string objectName;
			string bracketedFullName;
			if (3 == tableArray.Length)
			{
				cmd.Connection.ChangeDatabase(undelimitedParts[0]);
				schemaName = undelimitedParts[1];
				objectName = undelimitedParts[2];
				bracketedFullName = Data.Helper.BuildPath(true, new[] { schemaName, objectName });
			}
			else if (2 == tableArray.Length)
			{
				schemaName = undelimitedParts[0];
				objectName = undelimitedParts[1];
				bracketedFullName = Data.Helper.BuildPath(true, new[] { schemaName, objectName });
			}
			else
			{
				schemaName = null;
				objectName = undelimitedParts[0];
				bracketedFullName = Data.Helper.BuildPath(true, new[] { objectName });
			}

			string commandText =
				"CREATE SYNONYM " + bracketedFullName + " for " + objectPath;
			cmd.CommandText = commandText;
			cmd.ExecuteNonQuery();
		}

		public static void CreateSynonym(this IDbConnection cnx, string synonymPath, string objectPath)
		{
			using (var cmd = cnx.CreateCommand())
				CreateSynonym(cmd, synonymPath, objectPath );
		}

		#endregion private

		/// <summary>
		/// Returns the bulk copy's internal copied-row counter by reading, through reflection, the
		/// non-public field cached in the static constructor.
		/// </summary>
		public static int RowsCopiedCount(SqlBulkCopy bulkCopy)
		{
			return (int)_rowsCopiedField.GetValue(bulkCopy);
		}
	}
}
