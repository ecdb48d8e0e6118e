/*
 * Streams the rows of a project query to the tabular data layer as DataRows. Prepare turns the
 * supplied parameter values into strings keyed by undelimited name, opens the project through the
 * provider's project provider, fetches the query and creates a data reader. AsEnumerable then
 * reads row by row into new rows of _dt. The reader and query stay in fields between these calls
 * and are released when enumeration ends, when a read fails, or on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using ZalviRo.TabularData.Common;
using ZalviRo.TabularData.OrmCache;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.Data;
using ZalviRo.Data;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Data
{
	internal class RowsProvider : ZalviRo.TabularData.Data.RowsProvider
	{
		private Provider _provider;

		private IQuery _query;
		private DbDataReader _reader;
		
		private bool _cancel;

		private bool _disposed;

		private string _nativeDateFormatForDateTime = ZalviRo.Data.Ddi.Common.Helper.DdiDateTimeFormatToDotNetDateTimeFormat("{\"d\" 'yyyy-mm-dd'}");

		private string _nativeTimeFormatForDateTime = ZalviRo.Data.Ddi.Common.Helper.DdiDateTimeFormatToDotNetDateTimeFormat("{t 'HH:MM:SS'}");

		/// <summary>
		/// GetString formats DateTime values of DateTime parameters with this, so such parameters
		/// are sent as date and time together.
		/// </summary>
		private string _nativeTimeStampFormatForDateTime = ZalviRo.Data.Ddi.Common.Helper.DdiDateTimeFormatToDotNetDateTimeFormat("{ts 'yyyy-mm-dd HH:MM:SS.NNNNNN'}");

		public RowsProvider(
			Provider provider,
			IEntity entity,
			IParametersEntityValues parametersValues)
			: base(entity, parametersValues)
		{
			_provider = provider;
		}

		protected override void ResetParameters()
		{
			_cancel = false;
		}

		private object GetParameterValue(string name, object defaultValue)
		{
			object value;
			if (!_parametersValues.Values.TryGetValue(name, out value))
				value = defaultValue;
			return value;
		}

		private int GetInt(string name, int defaultValue = 0)
		{
			object value = GetParameterValue(name, defaultValue);
			// Prefixing "0" lets an empty value parse as 0: "" becomes "0", and "42" becomes
			// "042", which parses to 42.
			return int.Parse("0" + value.ToString());
		}

		private double GetDouble(string name, double defaultValue = 0.0)
		{
			object value = GetParameterValue(name, defaultValue);
			return double.Parse("0" + value.ToString());
		}

		/// <summary>
		/// DateTime values of DateTime parameters use the timestamp format. Lists are joined with
		/// ';', and each item is quoted when the parameter is a string, so ["a","b"] gives the two
		/// quoted items joined by ';'. A missing value with no default yields null.
		/// </summary>
		private string GetString(Type parameterType, string name, string defaultValue = null)
		{
			object value = GetParameterValue(name, defaultValue);

			string result;

			if (value != null)
			{
				if (parameterType == typeof(DateTime) && value.GetType() == typeof(DateTime))
				{
					DateTime dt = (value as DateTime?).Value;
					result = dt.ToString(_nativeTimeStampFormatForDateTime);
				}
				else
				{
					if (value is IList<object>)
					{
						IList<object> items = value as IList<object>;
						var sb = new StringBuilder();
						bool first = true;
						foreach (var item in items)
						{
							if (first)
								first = false;
							else
								sb.Append(";");
							var itemStr = item.ToString();
							if (typeof(string) == parameterType)
								itemStr = ZalviRo.Data.Helper.QuoteString(itemStr);
							sb.Append(itemStr);
						}
						result = sb.ToString();
					}
					else
						result = value.ToString();
				}
			}
			else
				result = null;

			return result;
		}

		public override void Prepare()
		{
			if (!_prepared)
			{
				base.Prepare();

				_cancel = false;

				// Only query entities carry the project path used below; any other entity kind is
				// rejected, with its path in the message when it has one.
				var entityNative = Entity as ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata.QueryEntity;
				if (entityNative == null)
					throw new Exception(@"Only entities of type Query return data. " + (Entity.Path != null ? @"(entity = [" + Entity.Path + @"])" : string.Empty));

				// Combine all entity parameters and given parameters.
				IEntity pe = Entity.Parameters;

				Dictionary<string, string> mapParamValue;

				// With no parameter values, CreateDataReader gets a null map rather than an empty
				// one.
				if (_parametersValues != null)
				{
					mapParamValue = new Dictionary<string, string>();
					// First process combined parametes and values.
					foreach (KeyValuePair<string, object> pair in _parametersValues.Values)
					{
						// The map is keyed by the name without double-quote delimiters, while
						// GetString looks up the original key; a null result leaves the parameter
						// out of the map.
						string name = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(pair.Key, '\"');
						IFieldInfo pinfo = pe.Fields.FindField(name, true);

						string value = GetString(pinfo.Type, pair.Key);

						if (value != null)
							mapParamValue.Add(name, value);
					}
				}
				else
					mapParamValue = null;

				// The second segment of the split entity path is taken as the query name within
				// the project.
				var qpath = ZalviRo.Data.Helper.RemoveDelimiter(Entity.Split());

				// The project is disposed on leaving this block, while the query and reader are
				// kept in fields for AsEnumerable.
				using (var project = _provider.ProjectProvider.GetProject(entityNative.ProjectPath))
				{
					_query = project.GetQuery(qpath[1]);
					try
					{
						_reader = _query.CreateDataReader(mapParamValue);
					}
					catch (Exception ex)
					{
						// Releases the fetched query before rethrowing, so it is not left held in
						// the field.
						DisposeQuery();
						throw;
					}
				}
			}
		}

		private void DisposeQuery()
		{
			if (_query != null)
			{
				_query.Dispose();
				_query = null;
			}
			GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true);
			GC.WaitForPendingFinalizers();
		}

		public override IEnumerable<DataRow> AsEnumerable()
		{
			// This is an iterator, so this body, Prepare included, runs only when enumeration
			// starts.
			Prepare();

			DataRow rowInner;

			while (true)
			{
				try
				{
					// Cancellation is checked before each read; the exception goes through the
					// catch below, which releases the query before rethrowing.
					if (_canceled || TabularDataThreadLocalData.GetCancelFlag())
						throw new OperationCanceledException();
					if (!_reader.Read())
						break;
				}
				catch (Exception ex)
				{
					DisposeQuery();
					throw;
				}

				rowInner = _dt.NewRow();
				// Columns are filled by position, so _dt's columns must follow the reader's field
				// order; a null is stored as DBNull.Value.
				for (int i = 0; i < _reader.FieldCount; i++)
					rowInner[i] = _reader[i] ?? DBNull.Value;

				yield return rowInner;
			}

			_reader.Dispose();
			_reader = null;
			DisposeQuery();
			// Clearing _prepared makes a later enumeration call Prepare again and rerun the query.
			_prepared = false;
		}

		public override void Cancel()
		{
			base.Cancel();

			_cancel = true;
		}

		#region IDisposable

		public override void Dispose()
		{
			base.Dispose();

			// The guard makes the reader and query be released once, while base.Dispose still runs
			// on every call.
			if (!_disposed)
			{
				_disposed = true;

				if (_reader != null)
				{
					_reader.Dispose();
					_reader = null;
				}
				DisposeQuery();
			}
		}

		#endregion
	}
}
